using System;
using System.Globalization;
using LanteVo.Resx;

namespace LanteVo
{
    public static class ExtensionMethods
    {
        static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static bool IsNullOrEmpty(this string s)
        {
            return string.IsNullOrEmpty(s);
        }

        /// <summary>
        /// False when either string is null.
        /// </summary>
        public static bool SafeEquals(this string s, string other, bool ignoreCase)
        {
            if (s == null || other == null)
                return false;
            return string.Equals(s, other, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        /// <summary>
        /// False when either string is null.
        /// </summary>
        public static bool SafeStartsWith(this string s, string prefix, bool ignoreCase)
        {
            if (s == null || prefix == null)
                return false;
            return s.StartsWith(prefix, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        /// <summary>
        /// Parses a number written with '.' as the decimal point, whatever the app's culture.
        /// </summary>
        public static double ToDouble(this string s)
        {
            return double.Parse(s, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Unix seconds to a UTC DateTime.
        /// </summary>
        public static DateTime FromUTC(this long seconds)
        {
            return Epoch.AddSeconds(seconds);
        }

        /// <summary>
        /// A DateTime to Unix seconds; an unspecified kind counts as local time. DateTime.MinValue
        /// gives a negative number rather than an error.
        /// </summary>
        public static long ToUTC(this DateTime dateTime)
        {
            return (long)(dateTime.ToUniversalTime() - Epoch).TotalSeconds;
        }

        /// <summary>
        /// How long ago the time was, in words: "just now", "5 minutes ago", "yesterday" and so on.
        /// </summary>
        public static string ToRelativeTime(this DateTime dateTime)
        {
            var span = DateTime.UtcNow - dateTime.ToUniversalTime();

            if (span.TotalMinutes < 1)
                return AppResources.TIME_JUSTNOW;
            if (span.TotalMinutes < 2)
                return AppResources.TIME_MINUTE;
            if (span.TotalMinutes < 45)
                return string.Format(AppResources.TIME_MINUTES, (int)span.TotalMinutes);
            if (span.TotalMinutes < 90)
                return AppResources.TIME_HOUR;
            if (span.TotalHours < 24)
                return string.Format(AppResources.TIME_HOURS, (int)span.TotalHours);
            if (span.TotalHours < 48)
                return AppResources.TIME_YESTERDAY;
            if (span.TotalDays < 30)
                return string.Format(AppResources.TIME_DAYS, (int)span.TotalDays);
            if (span.TotalDays < 365)
            {
                int months = (int)(span.TotalDays / 30);
                return months <= 1 ? AppResources.TIME_MONTH : string.Format(AppResources.TIME_MONTHS, months);
            }

            int years = (int)(span.TotalDays / 365);
            return years <= 1 ? AppResources.TIME_YEAR : string.Format(AppResources.TIME_YEARS, years);
        }

        /// <summary>
        /// "Today", "Tomorrow", else the day's name in the current culture.
        /// </summary>
        public static string ToRelativeDate(this DateTime dateTime)
        {
            if (dateTime.Date == DateTime.Today)
                return AppResources.DATE_TODAY;
            if (dateTime.Date == DateTime.Today.AddDays(1))
                return AppResources.DATE_TOMORROW;
            return dateTime.ToString("dddd", CultureInfo.CurrentCulture);
        }
    }
}
