/*
 * Drives the settings page through the Phone test harness. The tests cover the version label,
 * switching language through the choice dialog, a data reset unlocked by tapping the version, a
 * denied location permission, and a bad saved language. Each test starts a fresh device with
 * Phone.Start, then opens a page by route or reads the current screen. Asynchronous effects are
 * awaited with Phone.Until rather than asserted at once.
 */
using System;
using System.Linq;
using Acr.UserDialogs;
using LanteVo.Views;
using Xamarin.Forms;
using Xunit;

namespace LanteVo.Tests
{
    public class SettingTests
    {
        [Fact]
        public void SettingsShowTheVersionAndSwitchTheLanguage()
        {
            var device = Phone.Start();
            // Seeded before the page opens so the language switch has a token to clear; the final
            // wait checks that it becomes empty.
            App.Config.PushToken = "token";
            var page = device.Open<SettingPage>("//setting");
            Assert.Equal("LanteVo v1.0", page.Find<Label>("lblVersion").Text);

            ((IButtonController)page.Find<Button>("btnLang")).SendClicked();
            // The dialog must list exactly these two languages in this order, and Choose must
            // succeed for the Chinese option.
            Assert.Equal(new[] { "English", "繁體中文" }, UserDialogs.Instance.Shown.Options.Select(o => o.Text));
            Assert.True(UserDialogs.Instance.Choose("繁體中文"));

            Assert.Equal("zh-Hant", App.Config.LanguageCode);
            Assert.False(App.IsEnglish);
            Assert.Equal("語言: 繁體中文", page.Find<Button>("btnLang").Text);
            // Switching language clears the push token asynchronously, hence the wait rather than
            // a direct assertion.
            Phone.Until(() => App.Config.PushToken == "");
        }

        [Fact]
        public void EveryThirdTapOnTheVersionClearsTheDataVersionsSoTheNextVisitDownloads()
        {
            var device = Phone.Start();
            var page = device.Open<SettingPage>("//setting");
            App.Config.ToiletDataVersion = "1";
            App.Config.LastToiletVersionCheck = DateTime.Now;
            App.Config.SnapshotsVersion = "1";
            var version = page.Find<Label>("lblVersion");
            var tap = (TapGestureRecognizer)version.GestureRecognizers[0];

            // Two taps must leave the data version untouched; only the third one triggers the
            // reset.
            tap.SendTapped(version);
            tap.SendTapped(version);
            Assert.Equal("1", App.Config.ToiletDataVersion);
            tap.SendTapped(version);
            // The reset ends with a toast whose text after the "Toast: " prefix parses as a Guid.
            // Waiting for it marks the reset as finished before the versions are checked.
            Phone.Until(() => UserDialogs.Instance.LastToast != null && Guid.TryParse(UserDialogs.Instance.LastToast.Substring("Toast: ".Length), out _));

            Assert.Equal("", App.Config.ToiletDataVersion);
            Assert.Equal("", App.Config.SnapshotsVersion);
            Assert.Equal("", App.Config.GasStationsVersion);
            Assert.Equal("", App.Config.MeterDataVersion);
            // The last check time is pushed back more than a year, so the next visit treats the
            // toilet data as stale.
            Assert.True(App.Config.LastToiletVersionCheck < DateTime.Now.AddYears(-1));

            device.Open<ToiletPage>("//driving/toilet");
            // Opening the toilet page then downloads again, which restores the version to "1".
            Phone.Until(() => App.Config.ToiletDataVersion == "1");
        }

        [Fact]
        public void WithoutLocationPermissionOkOpensTheAppsSettings()
        {
            // With permission denied at start, the alert appears without any page being opened.
            var device = Phone.Start(permission: "Denied");
            Phone.Until(() => device.Activity.ShownAlert != null);
            Assert.Equal("This feature needs access to your location. Please allow location access for this app in Settings.", device.Activity.ShownAlert.Message);

            Assert.True(device.Activity.PressAlertButton("OK"));
            // Pressing OK must launch the app-details settings intent for this package as a new
            // task.
            Phone.Until(() => Phone.TakeOutput().Contains("Intent: android.settings.APPLICATION_DETAILS_SETTINGS package:com.lantevo.app flags=NewTask"));
        }

        [Fact]
        public void AnUnknownSavedLanguageFallsBackToEnglish()
        {
            // In StartTests this device locale alone gives Chinese, so seeing English here shows
            // that the invalid saved language falls back to English and not to the locale.
            var device = Phone.Start(lang: "zh_HK.UTF-8", savedLanguage: "no-such-language!");

            Assert.True(App.IsEnglish);
            Assert.Equal("Refresh", device.Screen().ToolbarItems[0].Text);
        }
    }
}
