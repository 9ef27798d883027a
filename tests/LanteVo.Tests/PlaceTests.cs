/*
 * Tests for the place pages that share PlaceViewModel: toilets and meter parking. Each test opens
 * a page and waits for Places to load. It then checks titles, distances and pins, and drives the
 * list and the map with taps, long presses and context actions. Opening an external map is checked
 * through Xamarin.Essentials.Map.LastOpened, which is expected to end with the place title in
 * parentheses.
 */
using System.IO;
using System.Linq;
using LanteVo.ViewModels;
using LanteVo.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xunit;
using Map = Xamarin.Forms.GoogleMaps.Map;

namespace LanteVo.Tests
{
    public class PlaceTests
    {
        [Fact]
        public void ToiletsWithinOneKilometreNearestFirstThenTapsAndLongPress()
        {
            var device = Phone.Start();
            var page = device.Open<ToiletPage>("//driving/toilet");
            var vm = (PlaceViewModel)page.BindingContext;
            var map = page.Find<Map>("map");
            Phone.Until(() => vm.Places != null);

            // Four toilets fall within one kilometre of the default fix, and they are expected
            // nearest first.
            Assert.Equal(new[] { "Chater Garden Public Toilet", "Hong Kong Park Public Toilet", "Central Ferry Piers Public Toilet", "Sheung Wan Civic Centre Public Toilet" },
                vm.Places.Select(p => p.LocalTitle));
            // The distance text is whole metres followed by "m".
            Assert.Equal("268m", vm.Places[0].LocalDistince);
            Assert.Equal(4, map.Pins.Count);

            // The list has no name in the XAML, so it is found by type.
            var list = page.Find<ListView>();
            // The first tap on a row selects its pin and centres the map on it. A second tap on
            // the same row opens the external map.
            list.NotifyRowTapped(1);
            Assert.Equal("Hong Kong Park Public Toilet", map.SelectedPin.Label);
            Assert.Equal(vm.Places[1].Lat, map.VisibleRegion.Center.Latitude);
            list.NotifyRowTapped(1);
            Phone.Until(() => Xamarin.Essentials.Map.LastOpened?.EndsWith("(Hong Kong Park Public Toilet)") == true);

            // A long press replaces the list with places found around the pressed position; here
            // that gives a single toilet.
            map.SendMapLongClicked(new Position(22.3019, 114.1714));
            Assert.Equal("Kowloon Park Public Toilet", vm.Places.Single().LocalTitle);
            map.SendInfoWindowClicked(map.Pins[0]);
            Phone.Until(() => Xamarin.Essentials.Map.LastOpened.EndsWith("(Kowloon Park Public Toilet)"));

            map.SendMapLongClicked(new Position(22.3007, 114.17));
            // Pressing at that toilet's own position gives a distance of "0m".
            Assert.Equal("0m", vm.Places.Single().LocalDistince);
        }

        [Fact]
        public void MeterParkingIsUnpackedFromItsZipOverALeftoverFileAndBothRemoved()
        {
            var device = Phone.Start();
            // A blank version and a last check of MinValue make the meter data due for download.
            // The leftover meters.json must not block the unpack.
            App.Config.MeterDataVersion = "";
            App.Config.LastMeterVersionCheck = System.DateTime.MinValue;
            File.WriteAllText(Path.Combine(FileSystem.AppDataDirectory, "meters.json"), "[]");
            var page = device.Open<MeterPage>("//driving/meter");
            var vm = (PlaceViewModel)page.BindingContext;
            Phone.Until(() => vm.Places != null);

            Assert.Equal(new[] { "Ice House Street Meter Parking", "Lower Albert Road Meter Parking", "Cotton Tree Drive Meter Parking", "Hollywood Road Meter Parking" },
                vm.Places.Select(p => p.LocalTitle));
            Assert.Equal("1", App.Config.MeterDataVersion);
            Assert.False(File.Exists(Path.Combine(FileSystem.AppDataDirectory, "meters.zip")));
            // Both the downloaded zip and the unpacked json are removed once the data has been
            // loaded.
            Assert.False(File.Exists(Path.Combine(FileSystem.AppDataDirectory, "meters.json")));

            var row = page.Find<ListView>().TemplatedItems[0];
            ((IMenuItemController)row.ContextActions[0]).Activate();
            Phone.Until(() => Xamarin.Essentials.Map.LastOpened?.EndsWith("(Ice House Street Meter Parking)") == true);
        }
    }
}
