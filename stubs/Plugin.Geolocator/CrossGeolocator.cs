// Stand-in for the Plugin.Geolocator package: the GPS fix comes from LANTEVO_GPS="lat,lon"; without it there is no fix.
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static IGeolocator Current { get; } = new GeolocatorImplementation();
    }

    public class GeolocatorImplementation : IGeolocator
    {
        // Metres.
        public double DesiredAccuracy { get; set; } = 100;

        // The variable is read on every call; when it is unset or not "lat,lon" the call fails at once.
        public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
        {
            var parts = (Environment.GetEnvironmentVariable("LANTEVO_GPS") ?? string.Empty).Split(',');
            if (parts.Length != 2
                || !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
                || !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude))
            {
                return Task.FromException<Position>(new GeolocationException(GeolocationError.PositionUnavailable));
            }

            return Task.FromResult(new Position(latitude, longitude));
        }
    }
}
