/*
 * Feeds the gas page with fuel prices downloaded on each refresh and with nearby stations taken
 * from the locally stored station list. CheckDataVersion replaces that stored list at most once a
 * week when the server reports a new integer version, and RefreshStations then ranks stations
 * against a given position, hiding any subtype in the saved filter. The filter methods change and
 * persist that filter, so the next RefreshStations call reflects it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using LanteVo.Data;
using LanteVo.Helpers;
using LanteVo.Resx;
using Newtonsoft.Json;

namespace LanteVo.ViewModels
{
    public class GasViewModel : BaseViewModel
    {
        ObservableCollection<Price> prices;
        ObservableCollection<GasStation> stations;
        string update = string.Empty;

        public ObservableCollection<Price> GasPrices => prices;

        public string LastUpdate
        {
            get { return update; }
            set { SetProperty(ref update, value); }
        }

        public async Task RefreshGasPrices()
        {
            try
            {
                var http = new HttpClient();
                // A new GUID in the query makes each request URL different.
                var response = await http.GetStringAsync(AppConfig.DataUrl($"https://www.driving-data.example/lantevo/gas_price.json?{Guid.NewGuid().ToString()}"));
                var prices = JsonConvert.DeserializeObject<GasPrices>(response);
                this.prices = new ObservableCollection<Price>(prices.gas_price.prices);
                OnPropertyChanged(nameof(GasPrices));

                // The timestamp shows time only when it falls on today in local time, otherwise
                // date and time; any network or parse error keeps the previous prices and text.
                var dt = long.Parse(prices.gas_price.last_update_timestamp).FromUTC().ToLocalTime();
                if (dt.Date == DateTime.Today)
                    LastUpdate = string.Format(AppResources.GAS_LASTUPDATE, dt.ToShortTimeString());
                else
                    LastUpdate = string.Format(AppResources.GAS_LASTUPDATE, dt.ToShortDateString() + " " + dt.ToShortTimeString());
            }
            catch (Exception exception)
            {
                SilentErrorHandling(exception);
            }
        }

        public ObservableCollection<GasStation> GasStations => stations;

        public async Task CheckDataVersion()
        {
            try
            {
                // Example: a last check three days ago gives 3 < 7 and returns with no request;
                // the check time is saved only after the requests succeed, so a failure retries on
                // the next call.
                var current = DateTime.Now - App.Config.LastGasStationVersionCheck;
                if (current.TotalDays < 7)
                    return;

                var http = new HttpClient();
                var serverVersion = await http.GetStringAsync(AppConfig.DataUrl($"https://www.driving-data.example/lantevo/gas_stations_version.txt?q={Guid.NewGuid().ToString()}"));
                // A non-integer reply changes nothing but still counts as this week's check.
                if (int.TryParse(serverVersion, out _) && !serverVersion.Equals(App.Config.GasStationsVersion))
                {
                    var data = await http.GetStringAsync(AppConfig.DataUrl($"https://www.driving-data.example/lantevo/gas_stations.json?q={Guid.NewGuid().ToString()}"));
                    App.Config.ReloadGasStations(serverVersion, data);
                }
                App.Config.LastGasStationVersionCheck = DateTime.Now;
            }
            catch (Exception exception)
            {
                SilentErrorHandling(exception);
            }
        }

        public void RefreshStations(double lat, double lon)
        {
            // Writes each stored station's distance field in place; a Distance result of 3.2 is
            // stored as 3200 and kept by the 5000 cut below, while 6.1 becomes 6100 and is
            // dropped.
            App.Config.GasStations.ForEach(x =>
                x.Distince = Utils.Distance(x.Lat, x.Lng, lat, lon, 'K') * 1000);

            var query = App.Config.GasStations.Where(x => x.Distince <= 5000);
            if (App.Config.GasStationFilter != null && App.Config.GasStationFilter.Count > 0)
                query = query.Where(x => !App.Config.GasStationFilter.Contains(x.Subtype));
            query = query.OrderBy(x => x.Distince);
            stations = new ObservableCollection<GasStation>(query);

            OnPropertyChanged(nameof(GasStations));
        }

        public bool ContainFilter(string station)
        {
            return App.Config.GasStationFilter.Contains(station);
        }

        public void AddStationFilter(string station)
        {
            if (ContainFilter(station) == false)
            {
                App.Config.GasStationFilter.Add(station);
                App.Config.SaveGasStationFilter();
            }
        }

        public void RemoveStationFilter(string station)
        {
            if (ContainFilter(station) == true)
            {
                App.Config.GasStationFilter.Remove(station);
                App.Config.SaveGasStationFilter();
            }
        }
    }
}
