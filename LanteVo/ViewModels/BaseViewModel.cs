/*
 * Shared base for the view models, built on ObservableObject so bound pages see property changes.
 * It supplies a location lookup whose one-time country check is cached in a static field for every
 * view model, two reporters that send exceptions to App Center (one also shows a toast), a busy
 * flag kept by a per-caller set, and a location-permission prompt that can open the settings page.
 * The location, reporting and permission methods catch their own exceptions.
 */
using System;
using System.Collections.Generic;
using LanteVo.Data;
using LanteVo.DependencyServices;
using LanteVo.Resx;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Position = Xamarin.Forms.GoogleMaps.Position;

namespace LanteVo.ViewModels
{
    public class BaseViewModel : ObservableObject
    {
        /// <summary>
        /// Shared by all view models: null until the first successful reverse geocode, then fixed
        /// for the app's lifetime; false makes GetMyPosition skip GPS entirely.
        /// </summary>
        static bool? isInHK;

        bool isBusy;
        List<string> busyBag = new List<string>();
        string title = string.Empty;

        /// <summary>
        /// Returns the device fix only while isInHK is null or true; otherwise, and on any
        /// exception such as a timeout after the given seconds or a failed geocode, it returns the
        /// same fixed fallback position.
        /// </summary>
        public async System.Threading.Tasks.Task<Position> GetMyPosition(int timeout = 10)
        {
            try
            {
                if (isInHK != null && isInHK == false)
                    return new Position(22.281979, 114.158238);

                var locator = CrossGeolocator.Current;
                locator.DesiredAccuracy = 100;

                var myPosition = await locator.GetPositionAsync(TimeSpan.FromSeconds(timeout));
                // Only the first successful fix pays for reverse geocoding; if that throws before
                // the assignment, isInHK stays null and the next call tries again.
                if (isInHK == null)
                {
                    //check country first time cal it
                    var address = await DependencyService.Get<IReverseGeocode>().ReverseGeoCodeLatLonAsync(myPosition.Latitude, myPosition.Longitude);
                    isInHK = address.Country.Equals("HK");
                    if(isInHK == false)
                        return new Position(22.281979, 114.158238);
                }
                return new Position(myPosition.Latitude, myPosition.Longitude);
            }
            catch (Exception)
            {
                return new Position(22.281979, 114.158238);
            }
        }

        /// <summary>
        /// Toast first, then an App Center event and error; whether data is null picks the
        /// TrackError overload, and any failure is swallowed so reporting never throws.
        /// </summary>
        public void ErrorHandling(Exception ex, string prefix = "", Dictionary<string, string> data = null)
        {
            try
            {
                MessageBox.Toast($"{prefix}{ex.Message}", 3);
                Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Exception Event", data);
                if (data == null)
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                else
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, data);
            }
            catch (Exception)
            {
            }
        }

        public void SilentErrorHandling(Exception ex, Dictionary<string, string> data = null)
        {
            try
            {
                Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Exception Event", data);
                if (data == null)
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                else
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, data);
            }
            catch (Exception)
            {
            }
        }

        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }
        /// <summary>
        /// CallerMemberName keys the flag by calling method, so overlapping methods keep IsBusy
        /// true until each clears; a repeated true from one caller counts once, so one false clears
        /// it.
        /// </summary>
        public void SetBusy(bool value, [System.Runtime.CompilerServices.CallerMemberName] string caller = "")
        {
            if (value)
            {
                if (!busyBag.Contains(caller))
                    busyBag.Add(caller);
            }
            else
            {
                if (busyBag.Contains(caller))
                    busyBag.Remove(caller);
            }
            if (busyBag.Count > 0)
                IsBusy = true;
            else
                IsBusy = false;
        }


        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        /// <summary>
        /// Prompts only when location-when-in-use is not granted; OK opens the settings page,
        /// cancel does nothing, and errors are logged without a toast.
        /// </summary>
        public async System.Threading.Tasks.Task CheckPermissions()
        {
            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.LocationWhenInUse);
                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    if (await Application.Current.MainPage.DisplayAlert("", AppResources.NEEDLOCATION, AppResources.TEXT_OK, AppResources.TEXT_CANCEL))
                        GotoAppSetting();
                }
            }
            catch (Exception exception)
            {
                SilentErrorHandling(exception);
            }
        }

        public void GotoAppSetting()
        {
            try
            {
                // iOS opens its settings through the app-settings: URI, Android goes through the
                // ISettingsService dependency, and any other platform does nothing.
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        Device.OpenUri(new Uri("app-settings:"));
                        break;
                    case Device.Android:
                        DependencyService.Get<ISettingsService>().OpenSettings();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                ErrorHandling(ex);
            }
        }
    }
}
