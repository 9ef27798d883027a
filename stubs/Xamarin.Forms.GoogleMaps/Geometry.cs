// Stand-in for the Xamarin.Forms.GoogleMaps package: positions, distances and map spans as plain values.
namespace Xamarin.Forms.GoogleMaps
{
    public struct Position
    {
        /// <summary>
        /// Stores both values as given; the library's Position clamps latitude to ±90 and longitude
        /// to ±180.
        /// </summary>
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    public struct Distance
    {
        const double MetersPerMile = 1609.344;

        public Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }

        public double Miles => Meters / MetersPerMile;

        public static Distance FromMeters(double meters)
        {
            return new Distance(meters);
        }

        public static Distance FromMiles(double miles)
        {
            return new Distance(miles * MetersPerMile);
        }
    }

    public sealed class MapSpan
    {
        MapSpan(Position center, Distance radius)
        {
            Center = center;
            Radius = radius;
        }

        public Position Center { get; }

        public Distance Radius { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            return new MapSpan(center, radius);
        }
    }
}
