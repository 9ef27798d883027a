/*
 * Tests the weather pages: breaking news with tap-to-read speech and an external link, local
 * weather text cleanup, the multi-day forecast, the case web page, and a failed news download.
 * Data comes from files the harness serves, overwritten with Phone.WriteData where a test needs
 * specific content. Effects such as speech, toasts and launched URLs are seen through harness
 * output.
 */
using System;
using System.Globalization;
using System.Linq;
using LanteVo.ViewModels;
using LanteVo.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace LanteVo.Tests
{
    public class WeatherTests
    {
        [Fact]
        public void BreakingNewsShowsTheNoticesAndReadsATappedOneAloud()
        {
            var device = Phone.Start();
            var page = device.Open<WeatherPage>("//driving/weather/breaking");
            var vm = (WeatherViewModel)page.BindingContext;
            Phone.Until(() => vm.News != null);

            Assert.Equal(3, vm.News.Count);
            Assert.Contains("https://www.td.gov.hk/en/traffic_notices/index.html", device.Draw());

            // Turning the switch on writes through to the saved config at once.
            page.Find<Switch>("togg_read").IsToggled = true;
            Assert.True(App.Config.TapToRead);
            // The first tap speaks the row's text in en-US; a second tap on the same row stops the
            // speech instead of repeating it.
            page.Find<ListView>().NotifyRowTapped(0);
            Phone.Until(() => Phone.TakeOutput().Contains("TextToSpeech: en-US: Des Voeux Road Central"));
            page.Find<ListView>().NotifyRowTapped(0);
            Phone.Until(() => Phone.TakeOutput().Contains("TextToSpeech: stopped"));
            page.Find<Switch>("togg_read").IsToggled = false;

            ((IButtonController)((View)page.Find<ListView>().Header).Find<Button>()).SendClicked();
            Phone.Until(() => device.Activity.ShownAlert != null);
            Assert.True(device.Activity.PressAlertButton("Visit"));
            Phone.Until(() => Launcher.LastOpened == "Launcher: opening https://www.gov.hk/en/theme/govhknotifications/?category=OGCMN*&page=1&max=10");
        }

        [Fact]
        public void LocalWeatherDropsTheHeaderAndBreaksTheParagraphs()
        {
            var device = Phone.Start();
            var page = device.Open<LocalWeatherPage>("//driving/weather/local");
            var label = page.Find<Label>("lblInfo");
            Phone.Until(() => label.Text != "");

            // The header before the forecast text is dropped, the text starts with two newlines,
            // and paragraphs are separated by a blank line.
            Assert.StartsWith("\n\nA dry northeast monsoon is affecting the coast of Guangdong.", label.Text);
            Assert.Contains("next day or two.\n\nWeather forecast for tonight and tomorrow:", label.Text);
        }

        /// <summary>
        /// Each case writes a raw body to the local-weather file and checks the string that
        /// RefreshLocalNews returns. In the first, the '#'-separated pieces become paragraphs after
        /// a leading blank line, and the empty run between a and b collapses. The second has no '#'
        /// and gets the not-available message.
        /// </summary>
        [Theory]
        [InlineData("50|62#a###b#c", "\n\na\n\nb\n\nc")]
        [InlineData("50|6", "Information is not available at the moment.")]
        public void LocalWeatherTextRules(string body, string shown)
        {
            Phone.Start();
            Phone.WriteData("locspc/data/flw_wxicons.xml", body);
            // Calls the view model directly without a page, so the result is just the returned
            // string.
            var task = new WeatherViewModel().RefreshLocalNews();
            Phone.Until(() => task.IsCompleted);

            Assert.Equal(shown, task.Result);
        }

        [Fact]
        public void ForecastShowsOneRowPerDay()
        {
            var today = DateTime.Today;
            var device = Phone.Start();
            // Builds three days from today, with yyyyMMdd dates in the invariant culture so the
            // file parses under any locale; every day has the same values.
            Phone.WriteData("locspc/data/fnd_e.xml", "{\"forecast_detail\":[" + string.Join(",", Enumerable.Range(0, 3).Select(i =>
                "{\"forecast_date\":\"" + today.AddDays(i).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "\",\"wind_info\":\"North force 4.\",\"wx_desc\":\"Fine.\",\"max_temp\":22,\"min_temp\":16,\"max_rh\":65,\"min_rh\":40}")) + "]}");
            var page = device.Open<WeatherForcastPage>("//driving/weather/forecast");
            var vm = (WeatherViewModel)page.BindingContext;
            Phone.Until(() => vm.Forecasts?.Count == 3);

            // Titles are the short date plus "Today", then "Tomorrow", then the weekday name.
            Assert.Equal(today.ToShortDateString() + " (Today)", vm.Forecasts[0].Title);
            Assert.Equal(today.AddDays(1).ToShortDateString() + " (Tomorrow)", vm.Forecasts[1].Title);
            Assert.Equal(today.AddDays(2).ToShortDateString() + " (" + today.AddDays(2).ToString("dddd") + ")", vm.Forecasts[2].Title);
            // The subtitle reads min - max temperature, then min - max humidity: 16 - 22°C and 40
            // - 65% from the data above.
            Assert.Equal("16 - 22°C, 40 - 65%", vm.Forecasts[0].Subtitle);
            Assert.Contains("- " + today.ToShortDateString() + " (Today) | 16 - 22°C, 40 - 65% | North force 4. | Fine.", device.Draw());
        }

        [Fact]
        public void CovidCasesFollowTheLanguage()
        {
            var device = Phone.Start(savedLanguage: "zh-Hant");
            var page = device.Open<CovidCases>("//driving/weather/cases");
            var web = page.Find<WebView>("web");
            Phone.Until(() => web.Source != null);
            Assert.Equal("https://wars.vote4.hk/cases", ((UrlWebViewSource)web.Source).Url);

            // Clearing the source proves that the toolbar refresh sets it again, to the same URL,
            // even with Chinese saved.
            web.Source = null;
            page.PressToolbar();
            Assert.Equal("https://wars.vote4.hk/cases", ((UrlWebViewSource)web.Source).Url);
        }

        [Fact]
        public void AFailedNewsDownloadIsToastedAndKeepsTheNotices()
        {
            var device = Phone.Start();
            var page = device.Open<WeatherPage>("//driving/weather/breaking");
            var vm = (WeatherViewModel)page.BindingContext;
            Phone.Until(() => vm.News != null);
            var news = vm.News;

            // A body that is not JSON makes parsing fail. The parser's message is toasted, and
            // vm.News keeps the same list instance.
            Phone.WriteData("lantevo/breaking_news_en.json", "not json");
            page.PressToolbar();
            Phone.Until(() => Phone.TakeOutput().Contains("Toast: Unexpected character"));
            Assert.Same(news, vm.News);
        }
    }
}
