/*
 * Shows snapshot groups from the view model and reloads them when the shell reports that the
 * snapshot route is active, unless a load succeeded within the last ten minutes. The refresh
 * handler reloads without the permission and data-version checks, and tapping a group opens its
 * region's detail route.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LanteVo.ViewModels;
using LanteVo.Data;

namespace LanteVo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SnapshotPage : ContentPage
    {
        SnapsnotViewModel vm;
        DateTime lastLoaded;

        public SnapshotPage()
        {
            InitializeComponent();
            vm = new SnapsnotViewModel();
            BindingContext = vm;
            MessagingCenter.Subscribe<AppShell>(this, "OnPageActive", async sender =>
            {
                if (sender.Title.Equals("//driving/traffic/snapshot"))
                {
                    await OnPageActive();
                }
            });
        }

        protected async Task OnPageActive()
        {
            // lastLoaded starts at DateTime.MinValue, so the first activation loads; it is set
            // only after a successful load, so a failed load is retried on the next activation.
            if ((DateTime.Now - lastLoaded).TotalMinutes < 10){
                return;
            }

            try
            {
                await vm.CheckPermissions();
                vm.IsBusy = true;
                await vm.CheckDataVersion();
                vm.RefreshSnapshotFirstLevel();
                lastLoaded = DateTime.Now;
            }
            catch (Exception ex)
            {
                // Activation errors go to SilentErrorHandling, while refresh reports through
                // ErrorHandling.
                vm.SilentErrorHandling(ex);
            }
            finally
            {
                vm.IsBusy = false;
            }
        }

        void refresh(object sender, EventArgs e)
        {
            try
            {
                vm.IsBusy = true;
                vm.RefreshSnapshotFirstLevel();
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


        async void snapshot_tapped(object sender, ItemTappedEventArgs e)
        {
            if (!(e.Item is Data.Grouping<string, Data.Snapshot> snapshot))
            {
                return;
            }
            // The group key is escaped so a region name with spaces or '&' stays one query value.
            await Shell.Current.GoToAsync("//driving/traffic/snapshot/detail?region=" + Uri.EscapeDataString(snapshot.Key));
        }
    }
}
