/*
 * Shows a breaking-news list bound to a WeatherViewModel. It loads the list when the shell
 * broadcasts that this route is active, at most once per ten minutes, and reloads on a manual
 * refresh. When the tap-to-read setting is on, tapping an item reads its message aloud in the app
 * language. A single CancellationTokenSource field is shared by the tap handler and the toggle to
 * track speech in progress. The source button asks the user, then opens a notifications page in
 * the app language. Errors from loading and from speech go to the view model's ErrorHandling.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteVo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WeatherPage : ContentPage
	{
        private ViewModels.WeatherViewModel vm;

        /// <summary>
        /// Starts at DateTime.MinValue, so the first activation always loads. Only OnPageActive
        /// sets it, so manual refreshes do not reset the ten-minute window.
        /// </summary>
        private DateTime lastLoaded;

        /// <summary>
        /// Non-null only while a tap-started speech is running. A second tap, or switching
        /// tap-to-read off, cancels it.
        /// </summary>
        private CancellationTokenSource cancelToken;

        public WeatherPage()
		{
			InitializeComponent();
            vm = new ViewModels.WeatherViewModel();
            this.BindingContext = vm;

            // The shell message reaches every subscriber, so only a sender whose Title equals this
            // page's route starts a load.
            MessagingCenter.Subscribe<AppShell>(this, "OnPageActive", async (sender) =>
                {
                    if ("//driving/weather/breaking".Equals(sender.Title))
                    {
                        await OnPageActive();
                    }
                });
        }

        protected async Task OnPageActive()
        {
            try
            {
                // The switch is synced on every activation, even when the load below is skipped.
                togg_read.IsToggled = App.Config.TapToRead;
                // Loaded at 9:00 and activated at 9:07 gives 7 < 10, so nothing is fetched. The
                // finally block still clears IsBusy on this early return.
                if ((DateTime.Now - this.lastLoaded).TotalMinutes < 10)
                {
                    return;
                }

                this.vm.IsBusy = true;
                await vm.RefreshBreakingNews();
                // Stamped only after the fetch succeeds, so a failed load lets the next activation
                // retry at once.
                this.lastLoaded = DateTime.Now;
            }
            catch (Exception ex)
            {
                vm.ErrorHandling(ex);
            }
            finally
            {
                this.vm.IsBusy = false;
            }
        }

        /// <summary>
        /// Always fetches. It ignores lastLoaded and does not update it.
        /// </summary>
        private async void refresh(object sender, EventArgs e)
        {
            try
            {
                this.vm.IsBusy = true;
                await vm.RefreshBreakingNews();
            }
            catch (Exception ex)
            {
                vm.ErrorHandling(ex);
            }
            finally
            {
                this.vm.IsBusy = false;
            }
        }

        private async void news_tapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                if(!App.Config.TapToRead)
                {
                    return;
                }

                var locales = await TextToSpeech.GetLocalesAsync();

                var settings = new SpeechOptions()
                {
                    Pitch = 1.0f
                };

                // If no installed voice matches the app language, the tap returns without speaking
                // or reporting anything.
                if (App.IsEnglish)
                {
                    // iOS is matched on the full tag held in Language. Other platforms are matched
                    // on separate language and country values.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        var lan = locales.FirstOrDefault(x => x.Language.Equals("en-US"));
                        if (lan == null)
                        {
                            return;
                        }
                        else
                        {
                            settings.Locale = lan;
                        }
                    }
                    else
                    {
                        var lan = locales.FirstOrDefault(x => x.Language.Equals("en") && x.Country.Equals("US"));
                        if (lan == null)
                        {
                            return;
                        }
                        else
                        {
                            settings.Locale = lan;
                        }
                    }
                }
                else
                {
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        var lan = locales.FirstOrDefault(x => x.Language.Equals("zh-HK"));
                        if (lan == null)
                        {
                            return;
                        }
                        else
                        {
                            settings.Locale = lan;
                        }
                    }
                    else
                    {
                        var lan = locales.FirstOrDefault(x => x.Language.Equals("yue") && x.Country.Equals("HK"));
                        if (lan == null)
                        {
                            // Falls back to any locale whose country is HK when no Cantonese one
                            // is listed.
                            lan = locales.FirstOrDefault(x => x.Country.Equals("HK"));
                        }

                        if (lan == null)
                        {
                            return;
                        }
                        else
                        {
                            settings.Locale = lan;
                        }
                    }
                }

                var news = (Data.LocalNews)e.Item;

                // A tap while speech is running cancels it instead of starting another, so a
                // second tap acts as stop.
                if (cancelToken == null)
                {
                    cancelToken = new CancellationTokenSource();

                    if (App.IsEnglish)
                    {
                        await TextToSpeech.SpeakAsync(news.msg_en, settings, cancelToken.Token);
                    }
                    else
                    {
                        await TextToSpeech.SpeakAsync(news.msg_tc, settings, cancelToken.Token);
                    }

                    // Cleared once speaking ends, so the next tap starts fresh.
                    cancelToken = null;
                }
                else
                {
                    cancelToken.Cancel();
                }
            }
            catch (Exception ex)
            {
                // A failed speech clears the token too, so the next tap speaks again.
                cancelToken = null;
                vm.ErrorHandling(ex);
            }

        }

        private void toggle_read(object sender, ToggledEventArgs e)
        {
            App.Config.TapToRead = e.Value;
            // Turning the feature off stops any speech in progress and clears the token.
            if (!e.Value && cancelToken != null)
            {
                cancelToken.Cancel();
                cancelToken = null;
            }
        }

        private void news_source_clicked(object sender, EventArgs e)
        {
            // Only a confirm on the alert opens the browser, and the link is chosen by the app
            // language.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await this.DisplayAlert("", Resx.AppResources.NEWS_SOURCE_MSG, Resx.AppResources.NEWS_SOURCE_VISIT_SOURCE, Resx.AppResources.TEXT_OK))
                {
                    if (App.IsEnglish)
                    {
                        await Launcher.OpenAsync(new System.Uri("https://www.gov.hk/en/theme/govhknotifications/?category=OGCMN*&page=1&max=10"));
                    }
                    else
                    {
                        await Launcher.OpenAsync(new System.Uri("https://www.gov.hk/tc/theme/govhknotifications/?category=OGCMN*&page=1&max=10"));
                    }
                }
            });
        }
    }
}
