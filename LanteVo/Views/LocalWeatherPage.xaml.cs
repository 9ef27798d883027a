/*
 * Loads local weather text from the view model into a label, either when the shell broadcasts the
 * page as active (skipped if the last such load was under ten minutes ago) or through a refresh
 * handler that always reloads. Both paths raise IsBusy, pass exceptions to the view model and
 * clear IsBusy afterwards.
 */
using LanteVo.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteVo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocalWeatherPage : ContentPage
    {
        WeatherViewModel vm;
        /// <summary>
        /// Starts at DateTime.MinValue, so the first activation always loads; only OnPageActive
        /// updates it.
        /// </summary>
        private DateTime lastLoaded;
        public LocalWeatherPage()
        {            
            InitializeComponent();
            vm = new WeatherViewModel();
            BindingContext = vm;
            MessagingCenter.Subscribe<AppShell>(this, "OnPageActive", async (sender) =>
            {
                // The shell's Title must equal this route string exactly; other messages are
                // ignored.
                if ("//driving/weather/local".Equals(sender.Title))
                    await OnPageActive();
            });
        }

        protected async Task OnPageActive()
        {
            try
            {
                // Example: loaded at 9:00, reactivated at 9:05 gives 5 < 10, so no reload.
                if ((DateTime.Now - lastLoaded).TotalMinutes < 10)
                {
                    //Do not refersh
                    return;
                }

                vm.IsBusy = true;
                string weather = await vm.RefreshLocalNews();
                lblInfo.Text = weather;
                lastLoaded = DateTime.Now;
            }
            catch (Exception ep)
            {
                vm.ErrorHandling(ep);
            }
            finally
            {
                // Also runs after the early return above, so IsBusy ends false either way.
                vm.IsBusy = false;
            }
        }

        private async void refresh(object sender, EventArgs e)
        {
            try
            {
                vm.IsBusy = true;
                // Unlike OnPageActive, this never checks or resets lastLoaded.
                string weather = await vm.RefreshLocalNews();
                lblInfo.Text = weather;
            }
            catch (Exception ep)
            {
                vm.ErrorHandling(ep);
            }
            finally
            {
                vm.IsBusy = false;
            }
        }
    }
}
