/*
 * Shows travel estimates from TunnelViewModel as pins on a Google map. It also fills two groups of
 * labels with the estimate nearest the user. A full load gets the position, refreshes the
 * estimates and highlights the nearest one. It runs from OnAppearing and from the shell's
 * "OnPageActive" message, and both are limited to once a minute by lastLoaded. The refresh handler
 * reloads the estimates without that limit and reuses the last stored position. Pins are added or
 * updated from PropertyChanged events for ToKL and ToHK, so the view model's collections drive the
 * map.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using LanteVo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;
using static LanteVo.Helpers.Utils;
using Distance = Xamarin.Forms.GoogleMaps.Distance;

namespace LanteVo.Views
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TunnelPage : ContentPage
    {

        private TunnelViewModel vm;
        /// <summary>
        /// Last fetched user position, shared by the load paths and AutoHighLight; refresh relies
        /// on whatever value the last full load left here.
        /// </summary>
        private Position position;
        /// <summary>
        /// Starts at DateTime.MinValue, so the first load always passes the one-minute check.
        /// </summary>
        private DateTime lastLoaded;

        public TunnelPage()
        {
            InitializeComponent();

            vm = new TunnelViewModel();
            this.BindingContext = vm;

            vm.PropertyChanged += Vm_PropertyChanged;

            map.UiSettings.MyLocationButtonEnabled = true;
            // Fixed starting camera, used until the first position fetch moves the map.
            map.InitialCameraUpdate = CameraUpdateFactory.NewCameraPosition(new CameraPosition(new Position(22.281979, 114.158238), AppConfig.map_zoom_level));

            MessagingCenter.Subscribe<AppShell>(this, "OnPageActive", async (AppShell sender) =>
            {
                // Messages from the shell reach every subscriber, so only the one whose Title
                // matches this route triggers a reload.
                if("//driving/traffic/tunnel".Equals(sender.Title))
                {
                    await OnPageActive();
                }
            });
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                // Check permission
                await vm.CheckPermissions();

                // Throttle: a second appearance within one minute skips reloading. lastLoaded is
                // set only after a successful load here, so a failed load is retried on the next
                // appearance.
                if ((DateTime.Now - lastLoaded).TotalMinutes < 1)
                {
                    return;
                }

                vm.IsBusy = true;

                // Position
                position = await vm.GetMyPosition();

                // The same config value serves as zoom level for the initial camera and as radius
                // in miles here.
                map.MoveToRegion(MapSpan.FromCenterAndRadius(position, Distance.FromMiles(AppConfig.map_zoom_level)), true);

                // Estimation
                await vm.RefreshEstimation();

                // Must run after both the position and the estimates are updated, since it ranks
                // estimates by distance from position.
                AutoHighLight();

                lastLoaded = DateTime.Now;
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

        private void AutoHighLight()
        {
            try
            {
                // Both directions are merged so the nearest entry may come from either list.
                var est = vm.ToHK.ToList();
                est.AddRange(vm.ToKL.ToList());
                // Distance is computed with unit 'K'; FirstOrDefault gives null when both lists
                // are empty, which Selected ignores.
                var nearest = est.OrderBy(x => LanteVo.Helpers.Utils.Distance(position.Latitude, position.Longitude, x.Latitude, x.Longitude, 'K')).FirstOrDefault();

                Selected(nearest);

            }catch(Exception ex)
            {
                // Highlighting is optional, so failures are handled silently instead of
                // interrupting the load.
                vm.SilentErrorHandling(ex);
            }
        }

        protected async Task OnPageActive()
        {


            if ((DateTime.Now - lastLoaded).TotalMinutes < 1)
            {
                return;
            }

            try
            {
                // Unlike OnAppearing, the timestamp is set before loading, so a failed load still
                // blocks retries for one minute.
                lastLoaded = DateTime.Now;

                vm.IsBusy = true;

                // Position
                position = await vm.GetMyPosition();

                map.MoveToRegion(MapSpan.FromCenterAndRadius(position, Distance.FromMiles(AppConfig.map_zoom_level)), true);

                // Estimation
                await vm.RefreshEstimation();

                AutoHighLight();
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

        private void Vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Pins are matched by exact coordinate equality. A match only gets its description
                // refreshed, and a new location gets a new pin. Pins are never removed here, so
                // entries dropped from the list keep their pins.
                case "ToKL":

                    try
                    {
                        foreach (var item in vm.ToKL)
                        {
                            var pin = map.Pins.FirstOrDefault(x =>
                            x.Position.Latitude == item.Latitude && x.Position.Longitude == item.Longitude);


                            if (pin == null)
                            {
                                pin = new Pin { Label = item.Name, Position = new Position(item.Latitude, item.Longitude), Address = vm.GetDescription(item) };

                                map.Pins.Add(pin);
                            }
                            else
                            {
                                pin.Address = vm.GetDescription(item);
                            }

                        }


                    }
                    catch (Exception ex)
                    {
                        vm.SilentErrorHandling(ex);
                    }

                    break;

                // Same sync logic as the ToKL case, applied to the ToHK collection.
                case "ToHK":

                    try
                    {
                        foreach (var item in vm.ToHK)
                        {
                            var pin = map.Pins.FirstOrDefault(x =>
                            x.Position.Latitude == item.Latitude && x.Position.Longitude == item.Longitude);


                            if (pin == null)
                            {
                                pin = new Pin { Label = item.Name, Position = new Position(item.Latitude, item.Longitude), Address = vm.GetDescription(item) };

                                map.Pins.Add(pin);
                            }
                            else
                            {
                                pin.Address = vm.GetDescription(item);
                            }

                        }


                    }
                    catch (Exception ex)
                    {
                        vm.SilentErrorHandling(ex);
                    }

                    break;
            }
        }


        private void Selected(TunnelEstimate est)
        {
            if (est == null)
            {
                return;
            }

            // An Id starting with "H" fills the kl_ labels and selects the first tab. Any other Id
            // fills the hk_ labels and selects the last tab. For example, Id "H1" updates kl_wh,
            // kl_ch and kl_eh.
            if (est.Id.StartsWith("H"))
            {
                kl_wh.Text = est.WH;
                kl_wh.TextColor = est.WHColor;

                kl_ch.Text = est.CH;
                kl_ch.TextColor = est.CHColor;

                kl_eh.Text = est.EH;
                kl_eh.TextColor = est.EHColor;

                tab.SelectFirst();
            }
            else
            {
                hk_wh.Text = est.WH;
                hk_wh.TextColor = est.WHColor;

                hk_ch.Text = est.CH;
                hk_ch.TextColor = est.CHColor;

                hk_eh.Text = est.EH;
                hk_eh.TextColor = est.EHColor;

                tab.SelectLast();
            }

            Position p = new Position(est.Latitude, est.Longitude);

            // Centers the map on the chosen estimate, overriding the user-position view set
            // earlier in the load.
            map.MoveToRegion(MapSpan.FromCenterAndRadius(p, Distance.FromMiles(AppConfig.map_zoom_level)), true);

            // Finds the pin only if Vm_PropertyChanged already added it with the same exact
            // coordinates; otherwise no pin is selected.
            var pin = map.Pins.FirstOrDefault(x => x.Position.Latitude == est.Latitude && x.Position.Longitude == est.Longitude);

            if (pin != null)
            {
                map.SelectedPin = pin;
            }

        }

        private void ToKL_selected(object sender, ItemTappedEventArgs e)
        {
            try
            {
                // The as cast yields null for any other item type, and Selected returns early on
                // null.
                var item = e.Item as TunnelEstimate;

                Selected(item);

            }
            catch (Exception ex)
            {
                vm.ErrorHandling(ex);
            }
        }

        /// <summary>
        /// Manual refresh: it skips the one-minute throttle, leaves lastLoaded unchanged and does
        /// not fetch a new position.
        /// </summary>
        private async void refresh(object sender, EventArgs e)
        {
            try
            {
                vm.IsBusy = true;

                await vm.RefreshEstimation();

                AutoHighLight();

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

        private void ToHK_selected(object sender, ItemTappedEventArgs e)
        {
            try
            {
                var item = e.Item as TunnelEstimate;

                Selected(item);

            }
            catch (Exception ex)
            {
                vm.ErrorHandling(ex);
            }
        }
    }
}
