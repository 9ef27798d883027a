/*
 * Turns a latitude and longitude into a shared LocationAddress using Android's Geocoder, and
 * registers itself for DependencyService. Only the first match is used, and null is returned when
 * the geocoder finds nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using LanteVo.DependencyServices;
using LanteVo.Droid.DependencyServices;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Android.Locations;

[assembly: Dependency(typeof(ReverseGeocode))]
namespace LanteVo.Droid.DependencyServices
{
    public class ReverseGeocode : LanteVo.DependencyServices.IReverseGeocode
    {

        public async Task<LocationAddress> ReverseGeoCodeLatLonAsync(double lat, double lon)
        {
            Context context = Android.App.Application.Context;
            Geocoder geoCoder = new Geocoder(context);
            IList<Android.Locations.Address> list;
            // Asks for at most one result, so list[0] below is the only candidate.
            list = await geoCoder.GetFromLocationAsync(lat, lon, 1);
            if (list.Any())
            {
                LanteVo.DependencyServices.LocationAddress location = new LanteVo.DependencyServices.LocationAddress();
                Android.Locations.Address loc = list[0];
                location.Name = loc.FeatureName;
                // MaxAddressLineIndex is -1 when the address has no lines, so in that case
                // Address1 stays unset instead of reading a line that does not exist.
                if (loc.MaxAddressLineIndex >= 0)
                {
                    location.Address1 = loc.GetAddressLine(0);
                }
                location.City = loc.Locality;
                location.Province = loc.AdminArea;
                location.ZipCode = loc.PostalCode;
                // Country receives the country code, such as "TH", not a display name.
                location.Country = loc.CountryCode;

                return location;
            }
            else
            {
                return null;
            }
        }
    }
}
