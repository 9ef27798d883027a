/*
 * Three tests that drive the fuel pages as a user would. Each one starts the app through
 * Phone.Start, opens a route and waits until the page's GasViewModel has loaded its list. Only
 * then does it check the list, the drawn screen, the map pins or App.Config. The second test
 * starts the app again with keepData to show that the brand filter comes back from storage and not
 * from memory.
 */
using System;
using System.Linq;
using LanteVo.ViewModels;
using LanteVo.Views;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xunit;

namespace LanteVo.Tests
{
    public class FuelTests
    {
        /// <summary>
        /// The price file's timestamp is the current Unix second, so the update falls today and
        /// LastUpdate is expected as a short local time, not a date.
        /// </summary>
        [Fact]
        public void FuelPricesShowEachCompanyAndTodaysUpdateAsATime()
        {
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            // The saved language is zh-Hant while LANG keeps its default, so LocalCompanyName is
            // expected to pick the company_chi values.
            var device = Phone.Start(savedLanguage: "zh-Hant");
            // This has to come after Start, because a Start without keepData copies stubs/data
            // over the data folder with overwrite on. That would replace this file.
            Phone.WriteData("lantevo/gas_price.json", "{\"gas_price\":{\"last_update_timestamp\":\"" + now + "\",\"prices\":[" +
                "{\"company_eng\":\"Shell\",\"company_chi\":\"蜆殼\",\"regular\":\"30.49\",\"premium\":\"31.79\",\"diesel\":\"28.99\"}," +
                "{\"company_eng\":\"Esso\",\"company_chi\":\"埃索\",\"regular\":\"30.55\",\"premium\":\"31.85\",\"diesel\":\"29.05\"}]}}");
            var page = device.Open<GasPage>("//driving/fuel/gas");
            var vm = (GasViewModel)page.BindingContext;
            // GasPrices stays null until the load finishes, so reading it earlier would fail.
            Phone.Until(() => vm.GasPrices != null);

            Assert.Equal(new[] { "蜆殼", "埃索" }, vm.GasPrices.Select(p => p.LocalCompanyName));
            // Each drawn row reads name, regular, premium and diesel, in the order the JSON gives
            // them.
            Assert.Contains("- 蜆殼 | 30.49 | 31.79 | 28.99", device.Draw());
            Assert.Equal("最後更新：" + DateTimeOffset.FromUnixTimeSeconds(now).LocalDateTime.ToShortTimeString(), vm.LastUpdate);
        }

        [Fact]
        public void FuelStationsWithinFiveKilometresAndTheBrandSwitchesKeptAcrossRestarts()
        {
            var device = Phone.Start();
            var page = device.Open<GasStationPage>("//driving/fuel/gasstation");
            var vm = (GasViewModel)page.BindingContext;
            Phone.Until(() => vm.GasStations != null);

            // The stub data gives one station for each of the five brands, in this order.
            Assert.Equal(new[] { "shell", "caltex", "petrochina", "esso", "sinopec" }, vm.GasStations.Select(s => s.Subtype));
            // Pins are waited for on their own, because the list can be filled before the map
            // catches up.
            Phone.Until(() => page.Find<Map>("map").Pins.Count == 5);

            page.Find<Switch>("sShell").IsToggled = false;
            Phone.Until(() => vm.GasStations.Count == 4);
            Assert.DoesNotContain(vm.GasStations, s => s.Subtype == "shell");
            Phone.Until(() => page.Find<Map>("map").Pins.Count == 4);

            // Start clears the static config, so after this restart the switch state can only come
            // from the stored filter.
            device = Phone.Start(keepData: true);
            page = device.Open<GasStationPage>("//driving/fuel/gasstation");
            vm = (GasViewModel)page.BindingContext;
            Phone.Until(() => vm.GasStations != null);
            Assert.False(page.Find<Switch>("sShell").IsToggled);
            Assert.Equal(4, vm.GasStations.Count);

            page.Find<Switch>("sShell").IsToggled = true;
            Phone.Until(() => vm.GasStations.Count == 5);
            // Turning the brand back on empties the filter, so the filter holds hidden brands, not
            // shown ones.
            Assert.Empty(App.Config.GasStationFilter);
        }

        [Fact]
        public void WithAllFiveBrandsHiddenTheStationListStaysAsItIs()
        {
            var device = Phone.Start();
            var page = device.Open<GasStationPage>("//driving/fuel/gasstation");
            var vm = (GasViewModel)page.BindingContext;
            Phone.Until(() => vm.GasStations != null);

            foreach (var name in new[] { "sShell", "sCaltex", "sEsso", "sPetrochina", "sSinopec" })
                page.Find<Switch>(name).IsToggled = false;
            // Switches are turned off in loop order, so after four of them only the sinopec
            // station is left. Hiding the fifth is expected to leave that one-item list unchanged.
            Phone.Until(() => App.Config.GasStationFilter.Count == 5);
            var shown = vm.GasStations;
            Assert.Single(shown);

            page.PressToolbar();
            Android.Launcher.AndroidDevice.Settle();
            // Assert.Same checks that the list instance was not replaced at all, not just that its
            // contents are equal.
            Assert.Same(shown, vm.GasStations);

            foreach (var name in new[] { "sShell", "sCaltex", "sEsso", "sPetrochina", "sSinopec" })
                page.Find<Switch>(name).IsToggled = true;
            // Turning every brand back on restores all five stations.
            Phone.Until(() => vm.GasStations.Count == 5);
        }
    }
}
