/*
 * Shows nearby toilets on a Google Maps view and in a list, both driven by a page-owned
 * PlaceViewModel. Loads are started by an "OnPageActive" message from AppShell, a long press on
 * the map, or the refresh handler; each asks the view model to reload toilets around a coordinate.
 * Whenever the view model reports a change to Places, every map pin is rebuilt from it. List taps,
 * context menu items and pin info windows hand a location to the Google Maps app if it can be
 * opened, otherwise to the platform map. Errors from user actions go to ErrorHandling, and errors
 * from page activation go to SilentErrorHandling.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using LanteVo.Data;
using LanteVo.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;
using Map = Xamarin.Forms.GoogleMaps.Map;

namespace LanteVo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ToiletPage : ContentPage
    {
        private PlaceViewModel vm;
        /// <summary>
        /// Time of the last successful load in OnPageActive. It starts at DateTime.MinValue, so the
        /// first activation always loads.
        /// </summary>
        private DateTime lastLoaded;
        /// <summary>
        /// Time of the previous list tap, used to tell single taps from double taps. It starts at
        /// MinValue, so the first tap is always a single tap.
        /// </summary>
        private DateTime lasttap;

        public ToiletPage()
        {
            InitializeComponent();
            this.vm = new PlaceViewModel();
            this.BindingContext = vm;
            vm.PropertyChanged += Vm_PropertyChanged;

            map.UiSettings.MyLocationButtonEnabled = true;
            // This fixed camera is shown until OnPageActive moves the region to the device
            // position.
            map.InitialCameraUpdate = CameraUpdateFactory.NewCameraPosition(new CameraPosition(new Position(22.281979, 114.158238), 0.3));
            map.MapLongClicked += Map_Pressed;

            MessagingCenter.Subscribe<AppShell>(this, "OnPageActive", async (sender) =>
            {
                // Only this page's route triggers a load, so activations of other shell pages are
                // ignored.
                if (sender.Title.Equals("//driving/toilet"))
                {
                    await OnPageActive();
                }
            });
        }

        private void Map_Pressed(object sender, MapLongClickedEventArgs e)
        {
            try
            {
                // Reloads around the pressed point instead of the device position; the pins then
                // follow through the Places change.
                vm.RefreshToilets(e.Point.Latitude, e.Point.Longitude);
            }
            catch (Exception ex)
            {
                vm.ErrorHandling(ex);
            }
        }

        protected async Task OnPageActive()
        {
            // Skips the load if the last success was under 10 minutes ago (e.g. 9 minutes).
            // lastLoaded is set only after success, so a failed load is retried on the next
            // activation.
            if ((DateTime.Now - this.lastLoaded).TotalMinutes < 10)
            {
                return;
            }

            try
            {
                // This runs before IsBusy is set, but if it throws, the finally block still clears
                // IsBusy.
                await this.vm.CheckPermissions();

                this.vm.IsBusy = true;
                await this.vm.CheckDataVersion("toilet");

                var position = await this.vm.GetMyPosition(10);
                map.MoveToRegion(MapSpan.FromCenterAndRadius(position, Distance.FromMiles(0.3)));
                this.vm.RefreshToilets(position.Latitude, position.Longitude);

                this.lastLoaded = DateTime.Now;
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

        private void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            // Only a Places change rebuilds the pins; other properties, such as IsBusy, are
            // ignored.
            if (e.PropertyName == nameof(vm.Places))
            {
                try
                {
                    ReloadPins();
                }
                catch (Exception ex)
                {
                    vm.SilentErrorHandling(ex);
                }
            }
        }

        void ReloadPins()
        {
            // Clearing first keeps pins from a previously loaded area from lingering.
            map.Pins.Clear();
            foreach (Place place in vm.Places)
            {
                var eachPin = new Pin
                {
                    Label = place.LocalTitle,
                    Position = new Position(place.Lat, place.Lng),
                    Address = place.LocalAddress,                      
                };
                map.Pins.Add(eachPin);
            }
        }

        async void toilet_tapped(object sender, ItemTappedEventArgs e)
        {
            // A tap within 400 ms of the previous one counts as a double tap and opens navigation.
            // Because lasttap is updated after every tap, taps at 0, 300 and 600 ms make the
            // second and third both double taps.
            if ((DateTime.Now - this.lasttap).TotalMilliseconds <= 400)
            {
                try
                {
                    bool openMap = await Launcher.CanOpenAsync("comgooglemaps://");
                    Place item = e.Item as Place;
                    if (openMap)
                    {
                        await Launcher.OpenAsync($"comgooglemaps://?q={ item.Lat},{ item.Lng}({ item.LocalTitle})");
                    }
                    else
                    {
                        var location = new Xamarin.Essentials.Location(item.Lat, item.Lng);
                        await Xamarin.Essentials.Map.OpenAsync(location, new MapLaunchOptions() { Name = item.LocalTitle });
                    }
                }
                catch (Exception ex)
                {
                    vm.ErrorHandling(ex);
                }
            }
            else
            {
                // Single Tap, focus on the pin
                try
                {
                    Place item = e.Item as Place;

                    var position = new Position(item.Lat, item.Lng);
                    map.MoveToRegion(MapSpan.FromCenterAndRadius(position, Distance.FromMiles(0.1)));

                    // Pins are matched by exact coordinates, which works because ReloadPins built
                    // them from the same Lat/Lng. If no pin matches, only the camera moves.
                    var targetPin = map.Pins.FirstOrDefault(x => x.Position.Latitude == position.Latitude && x.Position.Longitude == position.Longitude);
                    if (targetPin != null)
                    {
                        map.SelectedPin = targetPin;
                    }
                }
                catch (Exception ex)
                {
                    vm.ErrorHandling(ex);
                }
            }
            this.lasttap = DateTime.Now;
        }

        private async void refresh(object sender, EventArgs e)
        {
            try
            {
                vm.IsBusy = true;
                // Unlike OnPageActive, this ignores the 10-minute throttle and leaves lastLoaded
                // unchanged.
                var position = await this.vm.GetMyPosition(10);
                vm.RefreshToilets(position.Latitude, position.Longitude);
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

        private async void Navigate(object sender, EventArgs e)
        {
            try
            {
                var menuItem = (MenuItem)sender;
                // The context menu's CommandParameter must be a Place, or the cast throws and the
                // error goes to ErrorHandling.
                var place = (Place)menuItem.CommandParameter;
                if (await Launcher.CanOpenAsync("comgooglemaps://"))
                {
                    await Launcher.OpenAsync($"comgooglemaps://?q={place.Lat},{place.Lng}({place.LocalTitle})");
                }
                else
                {
                    var location = new Xamarin.Essentials.Location(place.Lat, place.Lng);
                    await Xamarin.Essentials.Map.OpenAsync(location, new MapLaunchOptions() { Name = place.LocalTitle });
                }                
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
                {
                    // Uses the pin's own position and label, so any pin on the map can be opened
                    // this way.
                    await Launcher.OpenAsync($"comgooglemaps://?q={e.Pin.Position.Latitude},{e.Pin.Position.Longitude}({e.Pin.Label})");
                }
                else
                {
                    var location = new Xamarin.Essentials.Location(e.Pin.Position.Latitude, e.Pin.Position.Longitude);
                    await Xamarin.Essentials.Map.OpenAsync(location, new MapLaunchOptions() { Name = e.Pin.Label });
                }
            }
            catch (Exception ex)
            {
                vm.ErrorHandling(ex);
            }
        }
    }
}
