/*
 * Serves the toilet and meter-parking pages from locally stored place lists. CheckDataVersion,
 * keyed by type, checks at most daily for a new server version and reloads toilets from JSON or
 * meters from a zip holding meters.json. The two refresh methods rank stored places against a
 * position and publish those within the cutoff into the one Places collection, so whichever ran
 * last is shown.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using LanteVo.Data;
using LanteVo.Helpers;
using Xamarin.Essentials;

namespace LanteVo.ViewModels
{
    public class PlaceViewModel : BaseViewModel
    {
        ObservableCollection<Place> places;
        public PlaceViewModel() { }
        public ObservableCollection<Place> Places => places;

        public async Task CheckDataVersion(string type)
        {
            try
            {
                // Toilet timing is the default; only "meter" switches to its own timestamp, so any
                // other type is timed by the toilet check and then matches no case below.
                var current = DateTime.Now - App.Config.LastToiletVersionCheck;
                if (type == "meter")
                    current = DateTime.Now - App.Config.LastMeterVersionCheck;
                if (current.TotalDays < 1)
                    return;

                var http = new HttpClient();
                string serverVersion = await http.GetStringAsync(AppConfig.DataUrl($"https://www.driving-data.example/lantevo/{type}_version.txt?{Guid.NewGuid().ToString()}"));

                switch (type)
                {
                    case "toilet":
                        if (int.TryParse(serverVersion, out _) && !serverVersion.Equals(App.Config.ToiletDataVersion))
                        {
                            var data = await http.GetStringAsync(AppConfig.DataUrl($"https://www.driving-data.example/lantevo/{type}s.json?{Guid.NewGuid().ToString()}"));
                            App.Config.ReloadToilets(serverVersion, data);
                        }
                        App.Config.LastToiletVersionCheck = DateTime.Now;
                        break;
                    case "meter":
                        if (int.TryParse(serverVersion, out _) && !serverVersion.Equals(App.Config.MeterDataVersion))
                        {
                            // Fetched as bytes because the meter data arrives zipped; it is
                            // written to a file since ZipFile extracts from a path.
                            var data = await http.GetByteArrayAsync(AppConfig.DataUrl($"https://www.driving-data.example/lantevo/{type}s.zip?{Guid.NewGuid().ToString()}"));
                            string filePath = Path.Combine(FileSystem.AppDataDirectory, "meters.zip");
                            string filePath2 = Path.Combine(FileSystem.AppDataDirectory, "meters.json");
                            File.WriteAllBytes(filePath, data);
                            // ExtractToDirectory throws if meters.json already exists, so a
                            // leftover file from an interrupted run is removed first.
                            File.Delete(filePath2);
                            ZipFile.ExtractToDirectory(filePath, FileSystem.AppDataDirectory);
                            string json = File.ReadAllText(filePath2, Encoding.UTF8);

                            // Temporary files are removed only after a successful reload; if a
                            // step throws, the catch skips the timestamp update, so the next call
                            // repeats the download.
                            App.Config.ReloadMeters(serverVersion, json);
                            File.Delete(filePath2);
                            File.Delete(filePath);
                        }
                        App.Config.LastMeterVersionCheck = DateTime.Now;
                        break;
                }
            }
            catch (Exception exception)
            {
                SilentErrorHandling(exception);
            }
        }

        /// <summary>
        /// Updates each stored toilet's distance in place, then keeps those at or under 1000,
        /// nearest first; a Distance of 0.4 becomes 400 and is listed, 1.3 becomes 1300 and is not.
        /// </summary>
        public void RefreshToilets(double lat, double lon)
        {
            App.Config.Toilets.ForEach(x =>
                x.Distince = Utils.Distance(x.Lat, x.Lng, lat, lon, 'K') * 1000);

            var nearBy = App.Config.Toilets.Where(x => x.Distince <= 1000).OrderBy(x => x.Distince);
            places = new ObservableCollection<Place>(nearBy);

            OnPropertyChanged(nameof(Places));
        }

        /// <summary>
        /// Same ranking as RefreshToilets over the meter list; it replaces the shared Places
        /// collection.
        /// </summary>
        public void RefreshMeterParking(double lat, double lon)
        {
            App.Config.MeterParking.ForEach(x =>
                x.Distince = Utils.Distance(x.Lat, x.Lng, lat, lon, 'K') * 1000);

            var nearBy = App.Config.MeterParking.Where(x => x.Distince <= 1000).OrderBy(x => x.Distince);
            places = new ObservableCollection<Place>(nearBy);

            OnPropertyChanged(nameof(Places));
        }
    }
}
