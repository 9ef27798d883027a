/*
 * Loads gas prices through a view model bound to the page, either when the shell broadcasts that
 * this route became active or on a manual refresh. Both paths set IsBusy around the view model's
 * refresh and pass any exception to its ErrorHandling.
 */
using System;
using System.Threading.Tasks;
using LanteVo.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteVo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GasPage : ContentPage
	{
        private GasViewModel vm;
        /// <summary>
        /// Starts at DateTime.MinValue, so the first activation always loads; it is updated only
        /// after a successful refresh.
        /// </summary>
        private DateTime lastLoaded;

		public GasPage()
		{
			InitializeComponent();

            vm = new GasViewModel();
            this.BindingContext = vm;
            MessagingCenter.Subscribe<AppShell>(this, "OnPageActive", async (sender) =>
            {
                // Other routes publish the same message, so the sender's title picks out this
                // page.
                if ("//driving/fuel/gas".Equals(sender.Title))
                {
                    await OnPageActive();
                }
            });
        }

        protected async Task OnPageActive()
        {
            try
            {
                // For example, an activation four minutes after the last successful load returns
                // without refreshing.
                if ((DateTime.Now - lastLoaded).TotalMinutes < 10)
                {
                    return;
                }
                vm.IsBusy = true;
                await vm.RefreshGasPrices();
                lastLoaded = DateTime.Now;
            }
            catch (Exception e)
            {
                vm.ErrorHandling(e, "", null);
            }
            finally { vm.IsBusy = false; }
        }

        /// <summary>
        /// Unlike activation, this ignores the ten-minute limit and leaves lastLoaded unchanged.
        /// </summary>
        private async void refresh(object sender, EventArgs e)
        {
            try
            {
                vm.IsBusy = true;
                await vm.RefreshGasPrices();
            }
            catch (Exception ex)
            {
                vm.ErrorHandling(ex, "", null);
            }
            finally { vm.IsBusy = false; }
        }
    }
}
