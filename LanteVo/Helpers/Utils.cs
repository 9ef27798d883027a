/*
 * Gives the great-circle distance between two points given as latitude and longitude in degrees,
 * using the spherical law of cosines.
 */
using System;
namespace LanteVo.Helpers
{
    public class Utils
    {
        public static double Distance(double lat1, double lon1, double lat2, double lon2, char unit)
        {
            double theta = lon1 - lon2;
            double dist = Math.Sin(deg2rad(lat1)) * Math.Sin(deg2rad(lat2)) + Math.Cos(deg2rad(lat1)) * Math.Cos(deg2rad(lat2)) * Math.Cos(deg2rad(theta));
            // Rounding can lift the cosine of two equal points just above 1, where Acos gives NaN.
            dist = Math.Acos(Math.Min(dist, 1));
            dist = rad2deg(dist);
            // The central angle in degrees times 60 gives nautical miles, and times 1.1515 gives
            // statute miles. For example, one degree gives about 69.09 miles. 'K' turns this into
            // about 111.19 km, 'N' turns it back into nautical miles, and any other char leaves
            // miles.
            dist = dist * 60 * 1.1515;
            if (unit == 'K')
            {
                dist = dist * 1.609344;
            }
            else if (unit == 'N')
            {
                dist = dist * 0.8684;
            }
            return (dist);
        }

        private static double deg2rad(double deg)
        {
            return (deg * Math.PI / 180.0);
        }

 

        private static double rad2deg(double rad)
        {
            return (rad / Math.PI * 180.0);
        }
    }
}
