// Stand-in for the Plugin.Geolocator package: the IGeolocator contract, the Position it returns and its failure exception.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Plugin.Geolocator.Abstractions
{
    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }

        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
    }

    /// <summary>
    /// Holds only latitude and longitude; the plugin's Position also carries accuracy, altitude,
    /// heading, speed and timestamp.
    /// </summary>
    public class Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public enum GeolocationError
    {
        PositionUnavailable,
    }

    public class GeolocationException : Exception
    {
        public GeolocationException(GeolocationError error)
            : base("A geolocation error occurred: " + error)
        {
            Error = error;
        }

        public GeolocationError Error { get; }
    }
}
