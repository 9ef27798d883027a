/*
 * Shows fuel stations on a map around the user, filtered by brand switches. When the shell sends
 * "OnPageActive" for this route, the page checks permissions, syncs the switches with the saved
 * filter, checks the data version and reloads, at most once every ten minutes. A reload finds the
 * position, moves the map there and asks the view model for nearby stations. The view model's
 * GasStations change notice then redraws every pin. Tapping a list item centres the map on it; a
 * quick second tap, a menu item or a pin's info window opens navigation instead.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Essentials;
using LanteVo.ViewModels;
using LanteVo.Data;

namespace LanteVo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GasStationPage : ContentPage
    {
        GasViewModel vm;
        /// <summary>
        /// Stays MinValue until the first successful activation. That makes the first ten-minute
        /// check pass and keeps btn_toggled idle before then.
        /// </summary>
        DateTime lastLoaded = DateTime.MinValue;
        /// <summary>
        /// The default struct has Latitude 0, which Reload reads as "no position yet".
        /// </summary>
        Position lastPosition;
        /// <summary>
        /// Starts at construction time, so a tap within 400 ms of the page being built also counts
        /// as a double tap.
        /// </summary>
        DateTime lasttap = DateTime.Now;

        public GasStationPage()
        {
            InitializeComponent();
            vm = new GasViewModel();
            this.BindingContext = vm;
            vm.PropertyChanged += Vm_PropertyChanged;

            map.UiSettings.MyLocationButtonEnabled = true;
            // A fixed starting view, replaced once Reload moves the map to the device position.
            map.InitialCameraUpdate = CameraUpdateFactory.NewCameraPosition(new CameraPosition(new Position(22.281979, 114.158238), AppConfig.map_zoom_level));
            map.MapLongClicked += Map_Pressed;

            // The shell broadcasts to every subscriber, so the Title check limits reloading to
            // this page's route.
            MessagingCenter.Subscribe<AppShell>(this, "OnPageActive", async (sender) =>
            {
                if ("//driving/fuel/gasstation".Equals(sender.Title))
                    await OnPageActive();
            });
        }

        /// <summary>
        /// Long press lists stations around the pressed point without moving the map or changing
        /// lastPosition.
        /// </summary>
        private void Map_Pressed(object sender, MapLongClickedEventArgs e)
        {
            try
            {
                vm.RefreshStations(e.Point.Latitude, e.Point.Longitude);
            }
            catch (Exception x)
            {
                vm.ErrorHandling(x);
            }
        }

        #region event

        private void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if ("GasStations" == e.PropertyName)
            {
                try
                {
                    // Pins are rebuilt on the UI thread whichever thread raised the change.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The whole pin set is replaced, so pins from an earlier search never
                        // linger.
                        map.Pins.Clear();

                        foreach (GasStation item in vm.GasStations)
                        {
                            Pin pin = new Pin
                            {
                                Type = PinType.Place,
                                Position = new Position(item.Lat, item.Lng),
                                Label = item.LocalTitle,
                                Address = item.LocalAddress
                            };
                            map.Pins.Add(pin);                            
                        }
                    });
                }
                catch (Exception x)
                {
                    vm.SilentErrorHandling(x);
                }
            }
        }

        protected async Task OnPageActive()
        {
            // Example: loaded at 10:00, activated again at 10:05, returns; at 10:11 it reloads. A
            // failed load leaves lastLoaded unchanged, so the next activation retries.
            if ((DateTime.Now - lastLoaded).TotalMinutes < 10)
                return;

            try
            {
                vm.IsBusy = true;
                await vm.CheckPermissions();
                // Setting IsToggled raises Toggled. On the first load lastLoaded is still
                // MinValue, so btn_toggled ignores these changes.
                InitFilter();
                await vm.CheckDataVersion();
                await Reload();
                lastLoaded = DateTime.Now;
            }
            catch (Exception x)
            {
                vm.ErrorHandling(x);
            }
            finally
            {
                vm.IsBusy = false;
            }
        }

        void InitFilter()
        {
            // The filter lists excluded brands, so a switch is on when its brand is absent.
            sCaltex.IsToggled = !vm.ContainFilter("caltex");
            sEsso.IsToggled = !vm.ContainFilter("esso");
            sShell.IsToggled = !vm.ContainFilter("shell");
            sSinopec.IsToggled = !vm.ContainFilter("sinopec");
            sPetrochina.IsToggled = !vm.ContainFilter("petrochina");
        }

        private async Task Reload(bool getLocation = true)
        {
            // Toggle reloads pass false to reuse the last position. A latitude of 0 still forces a
            // lookup.
            if (getLocation || lastPosition.Latitude == 0)
            {
                lastPosition = await vm.GetMyPosition(10);
                map.MoveToRegion(
                    MapSpan.FromCenterAndRadius(lastPosition, Distance.FromMiles(AppConfig.map_zoom_level)), true);
            }

            // With all five brands excluded there is nothing to show, so no refresh is requested.
            if (App.Config.GasStationFilter.Count == 5)
                return;

            vm.RefreshStations(lastPosition.Latitude, lastPosition.Longitude);
        }

        /// <summary>
        /// A manual refresh always fetches a new position and ignores the ten-minute limit.
        /// </summary>
        private async void refresh(object sender, EventArgs e)
        {
            try
            {
                vm.IsBusy = true;
                await Reload();
            }
            catch (Exception x)
            {
                vm.ErrorHandling(x);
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
                MenuItem mi = (MenuItem)sender;
                GasStation gas = (GasStation)mi.CommandParameter;

                // The Google Maps app gets a "lat,lng(label)" query. Without it, the platform's
                // map app is opened.
                if (await Launcher.CanOpenAsync("comgooglemaps://")) 
                    await Launcher.OpenAsync($"comgooglemaps://?q={gas.Lat},{gas.Lng}({gas.LocalTitle})");
                else
                    await Xamarin.Essentials.Map.OpenAsync(gas.Lat, gas.Lng, new MapLaunchOptions() { Name = gas.LocalTitle });
            }
            catch (Exception x)
            {
                vm.ErrorHandling(x);
            }
        }

        private async void gas_station_clicked(object sender, ItemTappedEventArgs e)
        {
            // A tap within 400 ms of the previous one is treated as a double tap and starts
            // navigation.
            if ((DateTime.Now - lasttap).TotalMilliseconds <= 400)
            {
                try
                {
                    bool canopen = await Launcher.CanOpenAsync("comgooglemaps://");
                    GasStation gas = e.Item as GasStation;

                    if (canopen)
                        await Launcher.OpenAsync($"comgooglemaps://?q={gas.Lat},{gas.Lng}({gas.LocalTitle})");
                    else
                        await Xamarin.Essentials.Map.OpenAsync(gas.Lat, gas.Lng, new MapLaunchOptions() { Name = gas.LocalTitle });
                }
                catch (Exception x)
                {
                    vm.ErrorHandling(x);
                }
            }
            else
            {
                try
                {
                    GasStation gas = e.Item as GasStation;

                    Position pos = new Position(gas.Lat, gas.Lng);

                    map.MoveToRegion(
                        MapSpan.FromCenterAndRadius(pos, Distance.FromMiles(0.5)), true);

                    // Exact coordinate equality works because each pin was built from the same
                    // station's Lat and Lng.
                    var pin = map.Pins.FirstOrDefault(x => x.Position.Latitude == pos.Latitude && x.Position.Longitude == pos.Longitude);

                    if (pin != null)
                        map.SelectedPin = pin;
                }
                catch (Exception x)
                {
                    vm.ErrorHandling(x);
                }
            }

            // Updated after either branch, so each tap is measured against the one before it.
            lasttap = DateTime.Now;
        }

        private async void InfoWindowClicked(object sender, InfoWindowClickedEventArgs e)
        {
            try
            {
                if (await Launcher.CanOpenAsync("comgooglemaps://"))
                    await Launcher.OpenAsync($"comgooglemaps://?q={e.Pin.Position.Latitude},{e.Pin.Position.Longitude}({e.Pin.Label})");
                else
                    await Xamarin.Essentials.Map.OpenAsync(e.Pin.Position.Latitude, e.Pin.Position.Longitude, new MapLaunchOptions() { Name = e.Pin.Label });
            }
            catch (Exception x)
            {
                vm.ErrorHandling(x);
            }
        }

        private async void btn_toggled(object sender, ToggledEventArgs e)
        {
            if (sender == null)
                return;

            // Ignores switch changes made before the first load, including those from InitFilter.
            if (lastLoaded == DateTime.MinValue)
                return;

            try
            {
                vm.IsBusy = true;

                // The switch's ClassId carries the brand key; each toggle flips that brand's place
                // in the exclusion list.
                if (vm.ContainFilter((sender as Switch).ClassId))
                    vm.RemoveStationFilter((sender as Switch).ClassId);
                else
                    vm.AddStationFilter((sender as Switch).ClassId);

                // Reuses the last position so a filter change only re-queries stations.
                await Reload(false);
            }
            catch (Exception x)
            {
                vm.ErrorHandling(x);
            }
            finally
            {
                vm.IsBusy = false;
            }
        }
        #endregion
    }
}
