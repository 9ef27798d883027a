// Stand-in for the Xamarin.Essentials package: Map that reports the place it would open in the map app on the console.
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Map
    {
        // The last line written by OpenAsync, e.g. "Map: opening 22.28,114.15 (Central)".
        public static string LastOpened { get; set; }

        public static Task OpenAsync(double latitude, double longitude, MapLaunchOptions options)
        {
            var line = string.Format(CultureInfo.InvariantCulture, "Map: opening {0},{1}", latitude, longitude);
            if (!string.IsNullOrEmpty(options?.Name))
            {
                line += " (" + options.Name + ")";
            }

            Console.Out.WriteLine(line);
            LastOpened = line;
            return Task.CompletedTask;
        }

        public static Task OpenAsync(Location location, MapLaunchOptions options)
        {
            return OpenAsync(location.Latitude, location.Longitude, options);
        }
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }
}
