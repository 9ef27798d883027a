/*
 * Sets the app's UI language and shows the shell as the main page. On startup, the language comes
 * from the stored language code, or from the device culture when no code is stored, and falls back
 * to English if either fails. Resource strings and the platform locale are switched together, and
 * a static flag records whether the result is English. The shared settings object is created on
 * first use, and App Center analytics and crash reporting start when the app starts. A separate
 * factory builds a five-tab page.
 */
using LanteVo.Views;

using System;
using System.Collections.Specialized;
using System.Globalization;

using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

using Newtonsoft.Json;

using Xamarin.Forms;

using static LanteVo.Resx.AppResources;

namespace LanteVo
{
    public partial class App : Application
    {
        #region Constructor
        public App()
        {
            InitializeComponent();

            // Runs before the shell is built, so pages created afterwards read their resource
            // strings in the chosen culture.
            ApplyLanguage();

            MainPage = new AppShell();
        }

        private void Tab_PagesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Each tab wraps its page in its own NavigationPage, so each tab keeps its own navigation
        /// stack; titles are resolved in the current resource culture.
        /// </summary>
        public static TabbedPage GetTabbedView()
        {
            var tab = new TabbedPage();
            tab.Children.Add(new NavigationPage(new TunnelPage()) { Title = TEXT_TUNNEL });
            tab.Children.Add(new NavigationPage(new ToiletPage()) { Title = TEXT_TOILET });
            tab.Children.Add(new NavigationPage(new GasPage()) { Title = TEXT_GAS });
            tab.Children.Add(new NavigationPage(new GasStationPage()) { Title = TEXT_GASSTATION });
            tab.Children.Add(new NavigationPage(new SettingPage()) { Title = TEXT_SETTINGS });

            return tab;
        }

        private void Tab_CurrentPageChanged(object sender, EventArgs e)
        {
            // Subscribers listening for "OnPageActive" from a TabbedPage sender receive this
            // message.
            MessagingCenter.Send(MainPage as TabbedPage, "OnPageActive");
        }

        public static bool IsEnglish { get; set; }

        internal static void ApplyLanguage()
        {
            try
            {
                // A null or empty stored code means the device culture is used.
                if (Config.LanguageCode.IsNullOrEmpty())
                {
                    var ci = DependencyService.Get<DependencyServices.ILocalize>().GetCurrentCultureInfo();
                    Resx.AppResources.Culture = ci;
                    DependencyService.Get<DependencyServices.ILocalize>().SetLocale(ci);
                }
                else
                {
                    // An unknown culture name makes this constructor throw, which falls through to
                    // the English fallback below.
                    var ci = new CultureInfo(Config.LanguageCode);
                    Resx.AppResources.Culture = ci;
                    DependencyService.Get<DependencyServices.ILocalize>().SetLocale(ci);
                }
            }
            catch (Exception)
            {
                var ci = new CultureInfo("en");
                Resx.AppResources.Culture = ci;
                DependencyService.Get<DependencyServices.ILocalize>().SetLocale(ci);
            }

            try
            {
                // Case-insensitive prefix test: "en-US" and "EN-GB" give true, "fr-FR" gives
                // false.
                if (Resx.AppResources.Culture.Name.SafeStartsWith("en", true))
                {
                    IsEnglish = true;
                }
                else
                {
                    IsEnglish = false;
                }
            }
            catch (Exception ex)
            {
                // The error is reported rather than rethrown, and IsEnglish keeps its previous
                // value.
                Crashes.TrackError(ex);
            }
        }
        #endregion

        #region Data

        private static AppConfig _config;

        #endregion Data

        #region Property

        /// <summary>
        /// Created on first access and reused for the rest of the app's lifetime.
        /// </summary>
        public static AppConfig Config
        {
            get
            {
                if (_config == null)
                {
                    _config = new AppConfig();
                }
                return _config;
            }
        }

        #endregion Property

        #region Methods

        protected override void OnStart()
        {
            try
            {
                // Handle when your app starts
                AppCenter.Start("ios=<ios-app-secret>;" + "android=<android-app-secret>", typeof(Analytics), typeof(Crashes));
                AppCenter.LogLevel = Microsoft.AppCenter.LogLevel.Verbose;
            }
            catch (Exception)
            {
                
            }
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

        #endregion Methods
    }
}
