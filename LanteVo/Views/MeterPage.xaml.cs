/*
 * Code-behind for a page that pairs a map with a bound list of places from a PlaceViewModel. Loads
 * start in three ways: the shell's "OnPageActive" message, the refresh handler and a long press on
 * the map. Each passes a position to RefreshMeterParking. When the view model reports a change to
 * Places, every pin is rebuilt, so list items and pins share coordinates. A tap on a list item
 * selects its pin, while a double tap, a menu item or a click on a pin's info window opens the
 * place in an external map app.
 */
using LanteVo.Data;
using LanteVo.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;

namespace LanteVo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MeterPage : ContentPage
    {
        private PlaceViewModel vm;
        /// <summary>
        /// Time of the previous list tap. It starts at DateTime.MinValue, so the first tap always
        /// counts as a single tap.
        /// </summary>
        private DateTime lasttap;
        /// <summary>
        /// Set only after a load succeeds, so a failed load lets the next activation try again at
        /// once.
        /// </summary>
        private DateTime lastLoaded;
        public MeterPage()
        {
            InitializeComponent();
            vm = new LanteVo.ViewModels.PlaceViewModel();
            BindingContext = vm;
            // Pins follow Places through this handler, not through a binding on the map.
            vm.PropertyChanged += Vm_PropertyChanged;

            map.UiSettings.MyLocationButtonEnabled = true;
            map.InitialCameraUpdate = CameraUpdateFactory.NewCameraPosition(new CameraPosition(new Position(22.281979, 114.158238), 0.3));
            map.MapLongClicked += Map_Pressed;

            // The page reacts only when the sender's Title is "//driving/meter"; messages with
            // other titles are ignored.
            MessagingCenter.Subscribe<AppShell>(this, "OnPageActive", async (sender) =>
            {
                if (sender.Title.Equals("//driving/meter"))
                    await OnPageActive();
            });

        }

        /// <summary>
        /// Reloads around the device's current position; IsBusy is cleared in finally even if
        /// finding the position fails.
        /// </summary>
        private async void refresh(object sender, EventArgs e)
        {
            try
            {
                vm.IsBusy = true;
                var p = await vm.GetMyPosition();
                vm.RefreshMeterParking(p.Latitude, p.Longitude);
            }
            catch (Exception ex)
            {
                vm.ErrorHandling(ex);
            }
            finally
            {
                vm.IsBusy = false;
            }
        }

        /// <summary>
        /// The menu item's CommandParameter must be a Place; a failed cast lands in ErrorHandling.
        /// </summary>
        private async void Navigate(object sender, EventArgs e)
        {
            try
            {
                var m = (MenuItem)sender;
                var p = (Place)m.CommandParameter;
                // The Google Maps URL scheme is used when it can be opened, otherwise the
                // platform's default map app.
                if (await Launcher.CanOpenAsync("comgooglemaps://"))
                    await Launcher.OpenAsync(string.Format("comgooglemaps://?q={0},{1}({2})", p.Lat, p.Lng, p.LocalTitle));
                else
                    await Xamarin.Essentials.Map.OpenAsync(p.Lat, p.Lng, new MapLaunchOptions { Name = p.LocalTitle });
            }
            catch (Exception ex)
            {
                vm.ErrorHandling(ex);
            }
        }

        private async void meter_tapped(object sender, ItemTappedEventArgs e)
        {
            // A second tap within 400 ms of the previous one counts as a double tap and opens
            // navigation; a slower tap only moves the map.
            if ((DateTime.Now - lasttap).TotalMilliseconds <= 400)
            {
                try
                {
                    var chkgmap = await Launcher.CanOpenAsync("comgooglemaps://");
                    var p = e.Item as Place;
                    if (chkgmap)
                        await Launcher.OpenAsync(string.Format("comgooglemaps://?q={0},{1}({2})", p.Lat, p.Lng, p.LocalTitle));//Google Map will Center based on the lat/lng, and a pin will appear with the marker.
                    else
                        await Xamarin.Essentials.Map.OpenAsync(p.Lat, p.Lng, new MapLaunchOptions { Name = p.LocalTitle });
                }
                catch (Exception ex)
                {
                    vm.ErrorHandling(ex);
                }
            }
            else
            {
                try
                {
                    var p = e.Item as Place;
                    var center = new Position(p.Lat, p.Lng);
                    map.MoveToRegion(MapSpan.FromCenterAndRadius(center, Distance.FromMiles(0.1)), true);
                    // Exact double comparison works because ReloadPins builds each pin's position
                    // from the same Lat and Lng, as long as Places has not changed since.
                    var pin = map.Pins.FirstOrDefault(x => x.Position.Latitude == center.Latitude && x.Position.Longitude == center.Longitude);
                    if (pin != null)
                    {
                        map.SelectedPin = pin;
                    }
                }
                catch (Exception ex)
                {
                    vm.ErrorHandling(ex);
                }
            }
            // Updated after either branch, so three quick taps give a double tap and then another
            // double tap.
            lasttap = DateTime.Now;
        }
        private void ReloadPins()
        {
            // Clearing first stops pins from a previous result set from piling up.
            map.Pins.Clear();
            foreach (var p in vm.Places)
            {
                Pin pin = new Pin
                {
                    Label = p.LocalTitle,
                    Position = new Position(p.Lat, p.Lng),
                    Address = p.LocalAddress,
                };

                map.Pins.Add(pin);
            }
        }
        private void Vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Places")
            {
                try
                {
                    ReloadPins();
                }
                catch (Exception ex)
                {
                    // Errors here are handled silently because this runs inside a property-change
                    // notification.
                    vm.SilentErrorHandling(ex);
                }
            }
        }

        protected async Task OnPageActive()
        {
            // Activations within 10 minutes of the last successful load are skipped; at 9 minutes
            // nothing reloads, at 11 it does.
            if ((DateTime.Now - lastLoaded).TotalMinutes < 10)
                return;
            try
            {
                // Permissions are checked before the busy flag is set and before the position is
                // requested.
                await vm.CheckPermissions();
                vm.IsBusy = true;
                await vm.CheckDataVersion("meter");
                var p = await vm.GetMyPosition();

                map.MoveToRegion(MapSpan.FromCenterAndRadius(p, Distance.FromMiles(0.3)), true);

                vm.RefreshMeterParking(p.Latitude, p.Longitude);
                lastLoaded = DateTime.Now;
            }
            catch (Exception ex)
            {
                vm.SilentErrorHandling(ex);
            }
            finally
            {
                vm.IsBusy = false;
            }
        }
        private void Map_Pressed(object sender, MapLongClickedEventArgs e)
        {
            try
            {
                // Searches around the pressed point and leaves the camera where it is.
                vm.RefreshMeterParking(e.Point.Latitude, e.Point.Longitude);
            }
            catch (Exception ex)
            {
                vm.ErrorHandling(ex);
            }
        }

        private async void InfoWindowClicked(object sender, InfoWindowClickedEventArgs e)
        {
            try
            {
                if (await Launcher.CanOpenAsync("comgooglemaps://"))
                    await Launcher.OpenAsync(string.Format("comgooglemaps://?q={0},{1}({2})", e.Pin.Position.Latitude, e.Pin.Position.Longitude, e.Pin.Label));//Google Map will Center based on the lat/lng, and a pin will appear with the marker.
                else
                    await Xamarin.Essentials.Map.OpenAsync(e.Pin.Position.Latitude, e.Pin.Position.Longitude, new MapLaunchOptions { Name = e.Pin.Label });
            }
            catch (Exception ex)
            {
                vm.ErrorHandling(ex);
            }
        }
    }
}
