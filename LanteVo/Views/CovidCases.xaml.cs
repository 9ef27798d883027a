/*
 * Shows a web page in the view named web, choosing an English or default address from
 * App.IsEnglish. Nothing is loaded at construction; loading waits for the shell's "OnPageActive"
 * message naming this page.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteVo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CovidCases : ContentPage
    {
        public CovidCases()
        {
            InitializeComponent();

            // The match is against the sender's Title, so the shell must set its Title to this
            // exact string before sending.
            MessagingCenter.Subscribe<AppShell>(this, "OnPageActive", async (AppShell sender) =>
            {
                if ("//driving/weather/cases".Equals(sender.Title))
                {
                    await OnPageActive();
                }
            });
        }

        protected async Task OnPageActive()
        {
            try
            {
                if (App.IsEnglish)
                {
                    web.Source = "https://wars.vote4.hk/en/cases";
                }
                else
                {
                    web.Source = "https://wars.vote4.hk/cases";
                }
            }
            catch (Exception e)
            {
                // Errors are reported to App Center instead of escaping the async message handler.
                Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Sets the same two addresses as OnPageActive, so both methods must change together.
        /// </summary>
        private void refresh(object sender, EventArgs e)
        {
            if (App.IsEnglish)
            {
                web.Source = "https://wars.vote4.hk/en/cases";
            }
            else
            {
                web.Source = "https://wars.vote4.hk/cases";
            }
        }
    }
}
