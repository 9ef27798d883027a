/*
 * Shows one region's snapshots on a map and a list, with the region name taken from a navigation
 * query parameter. Setting Region stores the unescaped name as the page Title and then starts
 * Init. Init loads the snapshots for that Title and the device position. The view model's property
 * changes keep the map in step: a new Snapshots collection rebuilds the pins, and a new
 * SelectedSnapshot recenters the map and highlights its pin. Tapping a pin works the other way,
 * selecting the matching snapshot and scrolling the list to it.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Essentials;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;
using LanteVo.Data;
using LanteVo.ViewModels;

namespace LanteVo.Views
{
    [QueryProperty(nameof(Region), "region")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SnapshotDetailPage : ContentPage
    {
        /// <summary>
        /// Created in the constructor, so it already exists when the query parameter sets Region.
        /// </summary>
        private SnapsnotViewModel vm;

        public string Region
        {
            set
            {
                try
                {
                    // Title must be assigned before Init, because Init passes Title to LoadDetail
                    // as the region.
                    Title = Uri.UnescapeDataString(value);
                    // Init is async void, so this catch sees only failures raised before its first
                    // await; Init handles its own later errors.
                    Init();
                }
                catch (Exception ex)
                {
                    vm.SilentErrorHandling(ex);
                }
            }
        }

        async void Init()
        {
            try
            {
                await vm.CheckPermissions();

                // IsBusy is raised only after the permission check, and the finally block clears
                // it whether loading succeeds or throws.
                vm.IsBusy = true;
                var pos = await vm.GetMyPosition(10);
                vm.LoadDetail(Title, pos.Latitude, pos.Longitude);

                // With no snapshots the map keeps its current region.
                if (vm.Snapshots.Count > 0)
                {
                    var position = new Position(vm.Snapshots[0].Latitude.ToDouble(), vm.Snapshots[0].Longitude.ToDouble());

                    map.MoveToRegion(MapSpan.FromCenterAndRadius(position, Distance.FromMiles(0.5)), true);
                }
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

        public SnapshotDetailPage()
        {
            InitializeComponent();
            vm = new SnapsnotViewModel();
            vm.PropertyChanged += Vm_PropertyChanged;
            BindingContext = vm;
        }

        private void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(vm.Snapshots))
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
            if (e.PropertyName == nameof(vm.SelectedSnapshot))
            {
                try
                {
                    var position = new Position(vm.SelectedSnapshot.Latitude.ToDouble(), vm.SelectedSnapshot.Longitude.ToDouble());

                    map.MoveToRegion(MapSpan.FromCenterAndRadius(position, Distance.FromMiles(0.5)), true);

                    var selectedPin = map.Pins.FirstOrDefault(x => x.Position.Latitude == position.Latitude && x.Position.Longitude == position.Longitude);

                    if (selectedPin != null)
                        map.SelectedPin = selectedPin;
                }
                catch (Exception ex)
                {
                    vm.SilentErrorHandling(ex);
                }
            }
        }

        void ReloadPins()
        {
            // Clearing first keeps the map at one pin per snapshot instead of piling new pins on
            // top of old ones.
            map.Pins.Clear();
            foreach (var snapshot in vm.Snapshots)
            {
                var pin = new Pin
                {
                    Label = snapshot.LocalDescription,
                    Position = new Position(snapshot.Latitude.ToDouble(), snapshot.Longitude.ToDouble())
                };

                map.Pins.Add(pin);
            }
        }

        private void map_PinClicked(object sender, PinClickedEventArgs e)
        {
            try
            {
                // Matches the tapped pin back to its snapshot through the same exact coordinate
                // equality used when the pins were made.
                var p = vm.Snapshots.FirstOrDefault(x => x.Longitude.ToDouble() == e.Pin.Position.Longitude && x.Latitude.ToDouble() == e.Pin.Position.Latitude);

                if (p != null)
                {
                    vm.SelectedSnapshot = p;

                    view.ScrollTo(p);
                }
            }
            catch (Exception ex)
            {
                vm.SilentErrorHandling(ex);
            }
        }

        private void refresh(object sender, EventArgs e)
        {
            try
            {
                foreach (var snapshot in vm.Snapshots)
                {
                    snapshot.RefreshImageOnUI();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
