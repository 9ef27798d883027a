/*
 * Loads weather data and news for a view and exposes them for binding. RefreshBreakingNews swaps
 * in a new News collection, RefreshForecast refills one Forecasts collection in place, and
 * RefreshLocalNews returns its text without storing it. Each method picks an English or
 * other-language address by App.IsEnglish, routes it through AppConfig.DataUrl, and passes
 * failures to ErrorHandling rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading.Tasks;
using LanteVo.Data;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace LanteVo.ViewModels
{
    public class WeatherViewModel : BaseViewModel
    {
        private ObservableCollection<ForecastDetail> forecasts;

        public ObservableCollection<LocalNews> News { get; set; }

        public async Task RefreshBreakingNews()
        {
            try
            {
                var httpClient = new HttpClient();

                string uri = "https://www.app-data.example/lantevo/breaking_news_en.json?{0}";

                if (App.IsEnglish == false)
                {
                    uri = "https://www.app-data.example/lantevo/breaking_news_tc.json?{0}";
                }

                httpClient.DefaultRequestHeaders.ExpectContinue = false;
                // A fresh Guid fills the {0} placeholder, making each query unique so no cache
                // returns an old copy.
                var request = new HttpRequestMessage(HttpMethod.Get, AppConfig.DataUrl(string.Format(uri, Guid.NewGuid().ToString())));
                var response = await httpClient.SendAsync(request);
                var content = await response.Content.ReadAsStringAsync();

                var news = JsonConvert.DeserializeObject<List<LocalNews>>(content);

                News = new ObservableCollection<LocalNews>(news);
            }
            catch (Exception ex)
            {
                ErrorHandling(ex);
            }
            finally
            {
                // The notice is raised on success and failure alike. After a failure, News keeps
                // its previous collection, or null if nothing has loaded yet.
                OnPropertyChanged(nameof(News));
            }
        }


        public async Task<string> RefreshLocalNews()
        {
            try
            {
                var httpClient = new HttpClient();

                string uri = "https://pda.weather.gov.hk/locspc/data/flw_wxicons.xml";

                if (App.IsEnglish == false)
                {
                    uri = "https://pda.weather.gov.hk/locspc/data/flw_wxicons_c.xml";
                }

                httpClient.DefaultRequestHeaders.ExpectContinue = false;
                var request = new HttpRequestMessage(HttpMethod.Get, AppConfig.DataUrl(uri));
                var response = await httpClient.SendAsync(request);
                var content = await response.Content.ReadAsStringAsync();

                // Content of exactly five characters passes this check and yields an empty string
                // below. Anything shorter returns the localized unavailable message instead.
                if (string.IsNullOrWhiteSpace(content) || content.Length < 5) 
                {
                    return Resx.AppResources.MSG_INFO_UNAVAILABLE;
                }

                // Drops the first five characters, then turns each ### and each remaining # into a
                // blank line, so "XXXXXA###B#C" becomes "A\n\nB\n\nC". Replacing ### first keeps
                // it from becoming three blank lines.
                return content.Substring(5).Replace("###","\n\n").Replace("#","\n\n");
            }
            catch (Exception ex)
            {
                ErrorHandling(ex);
                // A failure returns an empty string, unlike the unavailable message returned for
                // short content.
                return "";
            }
        }


        public ObservableCollection<ForecastDetail> Forecasts => forecasts;

        public async Task RefreshForecast()
        {
            try
            {
                // The collection is created on the first refresh, so Forecasts is null until then.
                if (forecasts == null)
                {
                    forecasts = new ObservableCollection<ForecastDetail>();
                }

                var httpClient = new HttpClient();

                string uri = "https://pda.weather.gov.hk/locspc/data/fnd_e.xml";

                if (App.IsEnglish == false)
                {
                    uri = "https://pda.weather.gov.hk/locspc/data/fnd_uc.xml";
                }

                httpClient.DefaultRequestHeaders.ExpectContinue = false;
                var request = new HttpRequestMessage(HttpMethod.Get, AppConfig.DataUrl(uri));
                var response = await httpClient.SendAsync(request);
                var content = await response.Content.ReadAsStringAsync();
                var forecastObject = JsonConvert.DeserializeObject<WeatherForecast>(content);

                // Bindings on the existing collection keep working because it is refilled in
                // place. If fetching or parsing throws, this line is never reached and the old
                // items stay.
                this.forecasts.Clear();
   
                foreach (var f in forecastObject.forecast_detail)
                {
                    this.forecasts.Add(f);
                    f.NotifyUI();
                }

                // This notice is needed on the first refresh, when bindings still hold the earlier
                // null.
                OnPropertyChanged(nameof(Forecasts));
            }
            catch (Exception ex)
            {
                ErrorHandling(ex);
            }
        }

    }
}
