// Stand-in for Android (the OS and device): the geocoder, which knows addresses only inside Hong
// Kong, and the device's locale from the machine's LANG.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Android.Locations
{
    public class Geocoder
    {
        public Geocoder(Content.Context context)
        {
        }

        /// <summary>
        /// One address for a point within Hong Kong's bounds, none elsewhere.
        /// </summary>
        public Task<IList<Address>> GetFromLocationAsync(double latitude, double longitude, int maxResults)
        {
            IList<Address> list = new List<Address>();
            bool inHongKong = latitude >= 22.15 && latitude <= 22.57 && longitude >= 113.83 && longitude <= 114.45;
            if (inHongKong && maxResults > 0)
            {
                var point = string.Format(CultureInfo.InvariantCulture, "{0:F5},{1:F5}", latitude, longitude);
                list.Add(new Address
                {
                    FeatureName = point,
                    AddressLines = { point + ", Hong Kong" },
                    Locality = "Hong Kong",
                    AdminArea = "Hong Kong",
                    CountryCode = "HK",
                });
            }
            return Task.FromResult(list);
        }
    }

    public class Address
    {
        internal List<string> AddressLines { get; } = new List<string>();

        public string FeatureName { get; set; }

        public string Locality { get; set; }

        public string AdminArea { get; set; }

        public string PostalCode { get; set; }

        public string CountryCode { get; set; }

        public int MaxAddressLineIndex
        {
            get { return AddressLines.Count - 1; }
        }

        public string GetAddressLine(int index)
        {
            return AddressLines[index];
        }
    }
}

namespace Java.Util
{
    public class Locale
    {
        readonly string name;

        Locale(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// From the machine's LANG: zh_HK.UTF-8 gives zh_HK; C, POSIX or unset gives en_US.
        /// </summary>
        public static Locale Default
        {
            get
            {
                var lang = Environment.GetEnvironmentVariable("LANG") ?? string.Empty;
                lang = lang.Split('.', '@')[0];
                if (lang.Length == 0 || lang == "C" || lang == "POSIX")
                    lang = "en_US";
                return new Locale(lang);
            }
        }

        public override string ToString()
        {
            return name;
        }
    }
}
