/*
 * Shows a weather forecast through a WeatherViewModel that the page creates and binds. When the
 * shell sends "OnPageActive" with the forecast route as its title, the forecast reloads, at most
 * once every ten minutes. The refresh handler always reloads. Both paths set IsBusy and pass
 * exceptions to the view model's ErrorHandling.
 */
using LanteVo.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteVo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WeatherForcastPage : ContentPage
    {
        WeatherViewModel vm;
        /// <summary>
        /// Starts at DateTime.MinValue, so the first activation always loads.
        /// </summary>
        DateTime lastLoaded;

        public WeatherForcastPage()
        {
            InitializeComponent();
            vm = new WeatherViewModel();
            BindingContext = vm;

            MessagingCenter.Subscribe<AppShell>(this, "OnPageActive", async (AppShell sender) =>
            {
                if ("//driving/weather/forecast".Equals(sender.Title))
                {
                    await OnPageActive();
                }
            });
        }

        protected async Task OnPageActive()
        {
            try
            {
                // A load at 9:00 means activations before 9:10 return here.
                if ((DateTime.Now - lastLoaded).TotalMinutes < 10)
                {
                    return;
                }
                vm.IsBusy = true;

                await vm.RefreshForecast();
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

        /// <summary>
        /// Does not update lastLoaded, so the activation throttle still counts from the last
        /// activation load.
        /// </summary>
        async void refresh(object sender, EventArgs e)
        {
            try
            {
                vm.IsBusy = true;

                await vm.RefreshForecast();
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
    }
}
