/*
 * Holds the app's settings and cached data sets on top of Xamarin.Essentials Preferences, plus a
 * label that raises a click event on tap. Simple settings read and write Preferences on every
 * property access, so nothing is held in memory for them. The toilet, meter-parking, gas-station
 * and snapshot lists are parsed from their stored JSON once, in the AppConfig constructor, and
 * kept in fields. Each Reload method then swaps the cached list, stores the new JSON and finally
 * records its version, and matching last-check timestamps record when each version was checked.
 * DataUrl rewrites request addresses so they go to a configured data server.
 */
using Acr.UserDialogs;
using LanteVo.Data;
using Newtonsoft.Json;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;

namespace LanteVo
{
    public class CustomLabel : Label
    {
        /// <summary>
        /// Each instance gets its own tap recognizer, and its handler forwards every tap through
        /// OnClick so subscribers see it as OnClicked.
        /// </summary>
        public CustomLabel()
        {
            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => OnClick(s, e);
            GestureRecognizers.Add(tap);
        }

        public event EventHandler OnClicked;

        /// <summary>
        /// Defaults to false and binds one way, from the source to the label. This class only
        /// stores the flag and does not draw anything with it.
        /// </summary>
        public static readonly BindableProperty
            IsUnderlinedProperty =
                BindableProperty.Create("IsUnderlined", typeof(bool), typeof(CustomLabel), default(bool), defaultBindingMode: BindingMode.OneWay);

        public bool IsUnderlined
        {
            get { return (bool)GetValue(IsUnderlinedProperty); }
            set { SetValue(IsUnderlinedProperty, value); }
        }

        /// <summary>
        /// The null check lets a tap on a label with no subscribers pass silently. The sender
        /// passed on is the one the tap recognizer reports.
        /// </summary>
        private void OnClick(object s, EventArgs e)
        {
            if (OnClicked != null)
                OnClicked(s, e);
        }
    }

    public class AppConfig
    {
        internal static readonly double map_zoom_level = 1;

        /// <summary>
        /// Base address of the data server, such as http://127.0.0.1:8080, read once from
        /// LANTEVO_DATA_SERVER; unset, every request goes to the address as written.
        /// </summary>
        internal static readonly string DataServer = Environment.GetEnvironmentVariable("LANTEVO_DATA_SERVER");

        /// <summary>
        /// The address a request goes to: the same path and query on the data server when one is
        /// set.
        /// </summary>
        public static string DataUrl(string url)
        {
            // With no server set, the address is returned untouched and is not parsed, so a
            // relative address passes through here.
            if (DataServer.IsNullOrEmpty())
                return url;
            return DataServer.TrimEnd('/') + new Uri(url).PathAndQuery;
        }

        // Azure portal の [Access policies] (アクセス ポリシー) ブレードで作成したリスン ボタンの
        // 「接続文字列-プライマリ キー」を指定します。
        public static readonly string AndroidNotificationChannelName = "LanteVoPush";                     // since API 26 we have to create Chanel when first invoked our push service
                                                                                                            // チャンネル名、現在使用しない。
        public static readonly string NotificationHubName = "LanteVoPush";                                // 名前空間内の通知ハブのリソース名
        /// <summary>
        /// The listen connection string for the notification hub named above, in the usual
        /// Endpoint, SharedAccessKeyName and SharedAccessKey form.
        /// </summary>
        public static readonly string ListenConnectionString =
            "Endpoint=sb://notifications.example/;" +
            "SharedAccessKeyName=DefaultListenSharedAccessSignature;" +
            "SharedAccessKey=<SHARED_ACCESS_KEY>";

        /// <summary>
        /// $(title) and $(message) are template parameters that the hub fills in at send time. The
        /// APNs body puts them in aps.alert, while the FCM body below sends them as a data payload.
        /// </summary>
        public static readonly string APNTemplateBody = "{\"aps\":{\"alert\":{ \"title\":\"$(title)\",\"body\":\"$(message)\"}}}";
        public static readonly string FCMTemplateBody = "{\"data\":{\"title\":\"$(title)\",\"message\":\"$(message)\"}}";

        public string PushToken
        {
            get { return Preferences.Get("PushToken", string.Empty); }
            set { Preferences.Set("PushToken", value); }
        }

        public string UserName
        {
            get { return Preferences.Get("UserName", ""); }
            set { Preferences.Set("UserName", value); }
        }
        public string UserDisplayName
        {
            get { return Preferences.Get("UserDisplayName", ""); }
            set { Preferences.Set("UserDisplayName", value); }
        }

        public string LanguageCode
        {
            get { return Preferences.Get(nameof(LanguageCode), ""); }
            set { Preferences.Set(nameof(LanguageCode), value); }
        }

        public bool TapToRead
        {
            get { return Preferences.Get(nameof(TapToRead), false); }
            set { Preferences.Set(nameof(TapToRead), value); }
        }

        public int ThemeOption
        {
            get
            {
                return Preferences.Get(nameof(ThemeOption), 0); // default to system
            }
            set
            {
                Preferences.Set(nameof(ThemeOption), value);
            }
        }

        public string LastTheme
        {
            get { return Preferences.Get("LastTheme", String.Empty); }
            set { Preferences.Set("LastTheme", value); }
        }

        public int FirstHintCount
        {
            get { return Preferences.Get("FirstHintCount", 0); }
            set { Preferences.Set("FirstHintCount", value); }
        }

        public bool IsActive
        {
            get { return Preferences.Get("IsActive", false); }
            set { Preferences.Set("IsActive", value); }
        }

        public DateTime LastUpdateTime
        {
            get
            {
                // The time is stored as a long and 0 means it was never set, so the getter returns
                // DateTime.MinValue for that case instead of converting 0. Any time compared
                // against it therefore counts as later. The three check times below use the same
                // scheme under their own keys.
                long l = Preferences.Get("LastUpdateTimeUtc", 0L);
                if (l == 0)
                    return DateTime.MinValue;
                else
                    return l.FromUTC().ToLocalTime();
            }
            // The value is converted to its stored long form before saving, and the getter turns
            // it back into local time.
            set { Preferences.Set("LastUpdateTimeUtc", value.ToUTC()); }
        }
        public int MyUpdateInterval // つかってない
        {
            get { return Preferences.Get("UpdateInterval", 3); }
            set { Preferences.Set("UpdateInterval", value); }
        }
        public DateTime LastToiletVersionCheck
        {
            get
            {
                long l = Preferences.Get("LastToiletVersionCheck", 0L);
                if (l == 0)
                    return DateTime.MinValue;
                else
                    return l.FromUTC().ToLocalTime();
            }
            set { Preferences.Set("LastToiletVersionCheck", value.ToUTC()); }
        }
        public DateTime LastMeterVersionCheck
        {
            get
            {
                long l = Preferences.Get("LastMeterVersionCheck", 0L);
                if (l == 0)
                    return DateTime.MinValue;
                else
                    return l.FromUTC().ToLocalTime();
            }
            set { Preferences.Set("LastMeterVersionCheck", value.ToUTC()); }
        }

        /// <summary>
        /// This is the in-memory list, which is set by the constructor and by ReloadToilets.
        /// Toilets hands out this same list, so a caller's edits change the cache but are not saved
        /// to storage.
        /// </summary>
        private List<Place> toilets;

        public string ToiletDataVersion
        {
            get { return Preferences.Get("ToiletDataVersion", string.Empty); }
            set { Preferences.Set("ToiletDataVersion", value); }
        }
        public List<Place> Toilets
        {
            get { return toilets; }
        }

        public void ReloadToilets(string version, string json)
        {
            // Parsed first, so a payload that is not a list throws before the file or the version
            // changes, and the old list, file and version stay as they were.
            toilets = JsonConvert.DeserializeObject<List<Place>>(json);
            // The third argument is a separate shared name, so the list is kept apart from the
            // plain settings. The constructor reads it back from the same name.
            Preferences.Set("Toilets", json, "toilets.json");
            // Version is written after the JSON is stored, so a stored version never outruns the
            // stored list.
            ToiletDataVersion = version;
        }


        private List<Place> meters;

        public List<Place> MeterParking
        {
            get { return meters; }
        }

        public string MeterDataVersion
        {
            get { return Preferences.Get("MeterDataVersion", string.Empty); }
            set { Preferences.Set("MeterDataVersion", value); }
        }


        public void ReloadMeters(string version, string json)
        {
            // Same order as ReloadToilets: the list is parsed first, then the JSON is stored, then
            // the version is written.
            meters = JsonConvert.DeserializeObject<List<Place>>(json);
            Preferences.Set("Meters", json, "meters.json");
            MeterDataVersion = version;
        }


        /// <summary>
        /// This list lives only in memory until SaveGasStationFilter runs. Changes made through
        /// GasStationFilter reach storage only when that method is called.
        /// </summary>
        private List<string> gas_station_filter;

        public List<string> GasStationFilter{ get { return gas_station_filter; } }

        public void SaveGasStationFilter()
        {
            // The whole list is stored as one JSON string under the default shared name, and the
            // constructor reads it back from there.
            Preferences.Set("GasStationFilter", JsonConvert.SerializeObject(gas_station_filter));
        }

        /// <summary>
        /// Builds every cached list from storage. A missing or empty stored string becomes a new
        /// empty list without parsing, so a first run starts with empty lists. Stored JSON that
        /// cannot be parsed throws here and fails construction.
        /// </summary>
        public AppConfig()
        {
            // initialize toilet
            string s = Preferences.Get("Toilets", "", "toilets.json");
            if (s.IsNullOrEmpty())
                toilets = new List<Place>();
            else
                toilets = JsonConvert.DeserializeObject<List<Place>>(s);


            // initialize meterparking
            s = Preferences.Get("Meters", "", "meters.json");
            if (s.IsNullOrEmpty())
                meters = new List<Place>();
            else
                meters = JsonConvert.DeserializeObject<List<Place>>(s);

            // initialize gasstations
            s = Preferences.Get("GasStations", "", "gas_stations.json");
            if (s.IsNullOrEmpty())
                gas = new List<GasStation>();
            else
                gas = JsonConvert.DeserializeObject<List<GasStation>>(s);

            // interalize gasstation oil filter
            s = Preferences.Get("GasStationFilter", "");
            if (s.IsNullOrEmpty())
                gas_station_filter = new List<string>();
            else
                gas_station_filter = JsonConvert.DeserializeObject<List<string>>(s);

            // Snapshots are loaded the same way from their own shared name, and they are the last
            // list the constructor fills.
            s = Preferences.Get("Snapshots", "", "snapshots.json");
            if (s.IsNullOrEmpty())
                snaps = new List<Snapshot>();
            else
                snaps = JsonConvert.DeserializeObject<List<Snapshot>>(s);
        }

        private List<GasStation> gas;

        public List<GasStation> GasStations
        {
            get { return gas; }
        }

        public string GasStationsVersion
        {
            get { return Preferences.Get("GasStationsVersion", string.Empty); }
            set { Preferences.Set("GasStationsVersion", value); }
        }

        public DateTime LastGasStationVersionCheck
        {
            get
            {
                long l = Preferences.Get("LastGasStationVersionCheck", 0L);
                if (l == 0)
                    return DateTime.MinValue;
                else
                    return l.FromUTC().ToLocalTime();
            }
            set { Preferences.Set("LastGasStationVersionCheck", value.ToUTC()); }
        }

        public void ReloadGasStations(string version, string json)
        {
            // Gas stations follow the same order: the list is parsed, then the JSON is stored,
            // then the version is written.
            gas = JsonConvert.DeserializeObject<List<GasStation>>(json);
            Preferences.Set("GasStations", json, "gas_stations.json");
            GasStationsVersion = version;
        }


        private List<Snapshot> snaps;

        public List<Snapshot> Snapshots
        {
            get { return snaps; }
        }

        public string SnapshotsVersion
        {
            get { return Preferences.Get("SnapshotsVersion", string.Empty); }
            set { Preferences.Set("SnapshotsVersion", value); }
        }

        public DateTime LastSnapshotsVersionCheck
        {
            get
            {
                long l = Preferences.Get("LastSnapshotsVersionCheck", 0L);
                if (l == 0)
                    return DateTime.MinValue;
                else
                    return l.FromUTC().ToLocalTime();
            }
            set { Preferences.Set("LastSnapshotsVersionCheck", value.ToUTC()); }
        }

        public void ReloadSnapshots(string version, string json)
        {
            // Snapshots also follow this order, parsing the list first, storing the JSON second
            // and writing the version last.
            snaps = JsonConvert.DeserializeObject<List<Snapshot>>(json);
            Preferences.Set("Snapshots", json, "snapshots.json");
            SnapshotsVersion = version;
        }

    }

    public class RuntimeConfig
    {
        public RuntimeConfig()
        {
        }
    }

}
