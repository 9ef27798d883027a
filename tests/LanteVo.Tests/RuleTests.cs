/*
 * Tests for the app's stored settings, its date and time text helpers, the mapping from device
 * locale to culture, and the data version checks of the view models. Every test calls Phone.Start
 * first, so App.Config and the environment begin fresh. Async checks go through Run, which keeps
 * the main looper turning until the task ends.
 */
using System;
using System.Threading.Tasks;
using LanteVo.Droid.DependencyServices;
using LanteVo.ViewModels;
using Xunit;

namespace LanteVo.Tests
{
    public class RuleTests
    {
        [Fact]
        public void StoredTimesRoundTripAsUnixSecondsAndMinValueStoresWithoutError()
        {
            Phone.Start();
            var time = new DateTime(2026, 12, 14, 9, 30, 15, DateTimeKind.Local);

            App.Config.LastUpdateTime = time;
            Assert.Equal(time, App.Config.LastUpdateTime);
            // ToUTC and FromUTC convert between a UTC DateTime and Unix seconds in both
            // directions. FromUTC is expected to return a UTC-kind value.
            Assert.Equal(1797211815L, new DateTime(2026, 12, 14, 1, 30, 15, DateTimeKind.Utc).ToUTC());
            Assert.Equal(new DateTime(2026, 12, 14, 1, 30, 15, DateTimeKind.Utc), 1797211815L.FromUTC());

            App.Config.LastGasStationVersionCheck = DateTime.MinValue;
            // MinValue reads back so far in the past that the weekly station check counts as due.
            Assert.True((DateTime.Now - App.Config.LastGasStationVersionCheck).TotalDays > 7);
        }

        /// <summary>
        /// The thresholds are traced by the cases below. A fifth of a minute is "just now" and 1.5
        /// minutes is "a minute ago". Sixty minutes is "an hour ago" and thirty hours is
        /// "yesterday". Thirty-one days is "a month ago" and four hundred days is "a year ago".
        /// </summary>
        [Theory]
        [InlineData(0.2, "just now")]
        [InlineData(1.5, "a minute ago")]
        [InlineData(10, "10 minutes ago")]
        [InlineData(60, "an hour ago")]
        [InlineData(3 * 60, "3 hours ago")]
        [InlineData(30 * 60, "yesterday")]
        [InlineData(5 * 24 * 60, "5 days ago")]
        [InlineData(31 * 24 * 60, "a month ago")]
        [InlineData(65 * 24 * 60, "2 months ago")]
        [InlineData(400 * 24 * 60, "a year ago")]
        [InlineData(800 * 24 * 60, "2 years ago")]
        public void RelativeTime(double minutesAgo, string text)
        {
            Phone.Start();
            // Phone.Start sets LANG to en_US, so English texts are expected.
            Assert.Equal(text, DateTime.Now.AddMinutes(-minutesAgo).ToRelativeTime());
        }

        [Fact]
        public void RelativeDate()
        {
            Phone.Start();
            Assert.Equal("Today", DateTime.Today.ToRelativeDate());
            // A time during tomorrow's afternoon still reads "Tomorrow". Yesterday reads as its
            // weekday name.
            Assert.Equal("Tomorrow", DateTime.Today.AddDays(1).AddHours(13).ToRelativeDate());
            Assert.Equal(DateTime.Today.AddDays(-1).ToString("dddd"), DateTime.Today.AddDays(-1).ToRelativeDate());
        }

        /// <summary>
        /// An underscore locale becomes a hyphenated culture, and zh_TW maps to zh-Hant. Malformed
        /// values fall back to "en".
        /// </summary>
        [Theory]
        [InlineData("in_ID.UTF-8", "id-ID")]
        [InlineData("zh_TW.UTF-8", "zh-Hant")]
        [InlineData("en__US", "en")]
        [InlineData("e!_US", "en")]
        public void LocalizeMapsTheDeviceLocale(string lang, string culture)
        {
            Phone.Start();
            // LANG is set after Start because Start sets LANG itself. Localize is expected to read
            // it at call time.
            Environment.SetEnvironmentVariable("LANG", lang);

            Assert.Equal(culture, new Localize().GetCurrentCultureInfo().Name);
        }

        [Fact]
        public void EveryStoredListSurvivesANewAppConfig()
        {
            Phone.Start();
            var place = "[{\"Title\":\"中環\",\"Title_en\":\"Central\",\"Lat\":22.28,\"Lng\":114.15}]";
            App.Config.ReloadToilets("5", place);
            App.Config.ReloadMeters("6", place);
            App.Config.ReloadGasStations("7", "[{\"Title_en\":\"Shell Central\",\"Subtype\":\"shell\"}]");
            App.Config.ReloadSnapshots("8", "[{\"Key\":\"H1\",\"Latitude\":\"22.28\"}]");
            App.Config.GasStationFilter.Add("esso");
            // The filter changes are only stored by this explicit SaveGasStationFilter call.
            App.Config.SaveGasStationFilter();

            // A new AppConfig has to read every list, the filter and each version back from
            // storage.
            var config = new AppConfig();

            Assert.Equal("Central", Assert.Single(config.Toilets).Title_en);
            Assert.Equal("Central", Assert.Single(config.MeterParking).Title_en);
            Assert.Equal("shell", Assert.Single(config.GasStations).Subtype);
            Assert.Equal("22.28", Assert.Single(config.Snapshots).Latitude);
            Assert.Equal("esso", Assert.Single(config.GasStationFilter));
            Assert.Equal(new[] { "5", "6", "7", "8" }, new[] { config.ToiletDataVersion, config.MeterDataVersion, config.GasStationsVersion, config.SnapshotsVersion });
        }

        [Fact]
        public void ToiletsAreCheckedAtMostDailyAndDownloadedOnlyForANewIntegerVersion()
        {
            Phone.Start();
            App.Config.ReloadToilets("1", "[]");

            Phone.WriteData("lantevo/toilet_version.txt", "2");
            App.Config.LastToiletVersionCheck = DateTime.Now.AddHours(-23);
            // The last check was 23 hours ago, so the daily check is skipped and version 2 is not
            // fetched.
            Run(new PlaceViewModel().CheckDataVersion("toilet"));
            Assert.Equal("1", App.Config.ToiletDataVersion);

            App.Config.LastToiletVersionCheck = DateTime.Now.AddHours(-25);
            Phone.WriteData("lantevo/toilet_version.txt", "two");
            // A version that isn't an integer is ignored. The time of the check is still stored,
            // so there is no retry for another day.
            Run(new PlaceViewModel().CheckDataVersion("toilet"));
            Assert.Equal("1", App.Config.ToiletDataVersion);
            Assert.True(App.Config.LastToiletVersionCheck > DateTime.Now.AddMinutes(-1));

            App.Config.LastToiletVersionCheck = DateTime.Now.AddHours(-25);
            Phone.WriteData("lantevo/toilet_version.txt", "01");
            // "01" is accepted although it equals 1 as a number, and it is stored as written. The
            // stub toilets file then gives six toilets.
            Run(new PlaceViewModel().CheckDataVersion("toilet"));
            Assert.Equal("01", App.Config.ToiletDataVersion);
            Assert.Equal(6, App.Config.Toilets.Count);

            App.Config.LastToiletVersionCheck = DateTime.Now.AddHours(-25);
            Phone.WriteData("lantevo/toilet_version.txt", "2");
            Phone.WriteData("lantevo/toilets.json", "<html>503 Service Unavailable</html>");
            // A body that isn't JSON leaves the version at "01" and keeps the six toilets that
            // were already stored.
            Run(new PlaceViewModel().CheckDataVersion("toilet"));
            Assert.Equal("01", App.Config.ToiletDataVersion);
            Assert.Equal(6, new AppConfig().Toilets.Count);
        }

        [Fact]
        public void StationsAndCamerasAreCheckedAtMostWeekly()
        {
            Phone.Start();
            // Both lists are emptied with a blank version, so any download shows up as a count.
            App.Config.ReloadGasStations("", "[]");
            App.Config.ReloadSnapshots("", "[]");

            App.Config.LastGasStationVersionCheck = DateTime.Now.AddDays(-6);
            App.Config.LastSnapshotsVersionCheck = DateTime.Now.AddDays(-6);
            // Six days since the last check is under the weekly limit, so nothing is downloaded.
            Run(new GasViewModel().CheckDataVersion());
            Run(new SnapsnotViewModel().CheckDataVersion());
            Assert.Empty(App.Config.GasStations);
            Assert.Empty(App.Config.Snapshots);

            App.Config.LastGasStationVersionCheck = DateTime.Now.AddDays(-8);
            App.Config.LastSnapshotsVersionCheck = DateTime.Now.AddDays(-8);
            // Eight days is past the limit, so both lists are filled from the stub data.
            Run(new GasViewModel().CheckDataVersion());
            Run(new SnapsnotViewModel().CheckDataVersion());
            Assert.Equal(8, App.Config.GasStations.Count);
            Assert.Equal(8, App.Config.Snapshots.Count);
        }

        [Fact]
        public void TunnelDescriptionsListOnlyTunnelsWithData()
        {
            Phone.Start();
            var vm = new TunnelViewModel();
            Run(vm.RefreshEstimation());

            // "--" marks a tunnel with no estimate. Only tunnels with a value are named, and if
            // none has one the result is an empty string.
            Assert.Equal("Cross-Harbour: 5", vm.GetDescription(new TunnelEstimate { WH = "--", CH = "5", EH = "--" }));
            Assert.Equal("", vm.GetDescription(new TunnelEstimate { WH = "--", CH = "--", EH = "--" }));
        }

        /// <summary>
        /// Until keeps the app's main looper running for up to ten seconds while the task finishes.
        /// GetResult then rethrows any exception the task ended with.
        /// </summary>
        static void Run(Task task)
        {
            Phone.Until(() => task.IsCompleted);
            task.GetAwaiter().GetResult();
        }
    }
}
