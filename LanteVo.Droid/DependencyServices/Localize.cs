/*
 * Works out a .NET CultureInfo for the device's default Android locale and applies a given culture
 * to the calling thread, for shared code that reaches it through DependencyService.
 * GetCurrentCultureInfo turns the Java locale string into a .NET tag and maps a few known
 * mismatches. It then tries the full tag, next a language-only fallback, and finally "en". Results
 * are cached per locale string, so repeat calls for the same locale skip the lookup, and an
 * analytics event is sent the first time each locale is added.
 */
using LanteVo.Droid.DependencyServices;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;

[assembly: Xamarin.Forms.Dependency(typeof(Localize))]
namespace LanteVo.Droid.DependencyServices
{
    /// <summary>
    /// Localization
    /// </summary>
    public class Localize : LanteVo.DependencyServices.ILocalize
    {
        #region Fields

        /// <summary>
        /// Keyed by the raw Java locale string such as "en_US", not by the converted tag, and
        /// concurrent so callers on different threads can share it.
        /// </summary>
        readonly ConcurrentDictionary<string, CultureInfo> _cache = new ConcurrentDictionary<string, CultureInfo>(); // locale to cultureinfo

        #endregion

        #region ILocalize implementation
        /// <summary>
        /// Changes only the current thread's formatting and UI cultures; any exception is reported
        /// to Crashes and swallowed, so the caller never sees a failure.
        /// </summary>
        public void SetLocale(CultureInfo ci)
        {
            try
            {
                Thread.CurrentThread.CurrentCulture = ci;
                Thread.CurrentThread.CurrentUICulture = ci;
            }
            catch (System.Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// Returns current culture info
        /// I.e. en-US, th-TH
        public CultureInfo GetCurrentCultureInfo()
        {
            try
            {
                var netLanguage = "en";

                Java.Util.Locale androidLocale = Java.Util.Locale.Default;

                CultureInfo ci = null;

                if (_cache.ContainsKey(androidLocale.ToString()))
                {
                    _cache.TryGetValue(androidLocale.ToString(), out ci);
                    return ci;
                }

                // Java joins locale parts with underscores while .NET expects hyphens, so "in_ID"
                // becomes "in-ID" here and then "id-ID" after mapping.
                netLanguage = AndroidToDotnetLanguage(androidLocale.ToString().Replace("_", "-"));
                try
                {
                    ci = new CultureInfo(netLanguage);
                }
                catch (CultureNotFoundException exnotfound1)
                {
                    try
                    {
                        string fallback = ToDotnetFallbackLanguage(new LanteVo.DependencyServices.PlatformCulture(netLanguage));
                        System.Console.WriteLine(netLanguage + " failed, trying " + fallback + " (" + exnotfound1.Message + ")");
                        ci = new CultureInfo(fallback);
                    }
                    catch (CultureNotFoundException exnotfound2)
                    {
                        System.Console.WriteLine(netLanguage + " couldn't be set, using 'en' (" + exnotfound2.Message + ")");
                        ci = new CultureInfo("en");
                    }
                }

                // TryAdd succeeds for only one caller per key, so if two threads resolve the same
                // new locale at once the analytics event is still sent once.
                if (_cache.TryAdd(androidLocale.ToString(), ci))
                {
                    Analytics.TrackEvent(string.Format("ANDROID_LOCALE_{0}", androidLocale.ToString()));
                }

                return ci;
            }
            catch (Exception exc)
            {
                // Any unexpected failure falls back to English so the caller still gets a usable
                // culture.
                Crashes.TrackError(exc);
                return new CultureInfo("en");
            }
        }
        #endregion   

        #region Private Method

        private string AndroidToDotnetLanguage(string androidLanguage)
        {
            System.Console.WriteLine("Android Language:" + androidLanguage);
            var netLanguage = androidLanguage;


            switch (androidLanguage)
            {
                case "in-ID":
                    netLanguage = "id-ID"; // Indonesian (Indonesia)
                    break;
                case "gsw-CH":
                    netLanguage = "de-CH"; // German (Switzerland)
                    break;
                default:
                    // Any tag starting with "zh-", for example "zh-CN" or "zh-TW", becomes
                    // "zh-Hant".
                    if (androidLanguage.StartsWith("zh-"))
                        netLanguage = "zh-Hant";
                    break;
            }
            System.Console.WriteLine(".NET Language/Locale:" + netLanguage);

            return netLanguage;
        }

        private string ToDotnetFallbackLanguage(LanteVo.DependencyServices.PlatformCulture platCulture)
        {
            System.Console.WriteLine(".NET Fallback Language:" + platCulture.LanguageCode);
            var netLanguage = platCulture.LanguageCode; // use the first part of the identifier (two chars, usually);

            // Only the "gsw" language code gets a regional substitute; every other code is
            // returned unchanged for the caller to try.
            if (platCulture.LanguageCode == "gsw")
                netLanguage = "de-CH"; // equivalent to German (Switzerland) for this app
            System.Console.WriteLine(".NET Fallback Language/Locale:" + netLanguage + " (application-specific)");
            return netLanguage;
        }

        #endregion
    }
}
