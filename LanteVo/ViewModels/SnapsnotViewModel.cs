/*
 * Supplies the snapshot page: a weekly version check that reloads the stored snapshot list from
 * the server, a grouping of that list by region name in the current language, and a per-region
 * list sorted by distance from a given position. RefreshSnapshotFirstLevel builds the region
 * groups, and LoadDetail takes a region name matched against the same language's field.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using LanteVo.Data;
using LanteVo.Helpers;

namespace LanteVo.ViewModels
{
    public class SnapsnotViewModel : BaseViewModel
    {
        Snapshot snapshot;
        ObservableCollection<Snapshot> snaps;
        ObservableCollection<Snapshot> first;

        /// <summary>
        /// The setter raises a change even when the same snapshot is set again.
        /// </summary>
        public Snapshot SelectedSnapshot
        {
            get => snapshot;
            set
            {
                snapshot = value;
                OnPropertyChanged(nameof(SelectedSnapshot));
            }
        }

        public ObservableCollection<Snapshot> Snapshots => snaps;
        public ObservableCollection<Snapshot> FirstLevel => first;

        /// <summary>
        /// Under seven days since the last check it returns at once; the check time is saved only
        /// when the requests finish without error.
        /// </summary>
        public async Task CheckDataVersion()
        {
            try
            {
                var current = DateTime.Now - App.Config.LastSnapshotsVersionCheck;
                if (current.TotalDays < 7)
                    return;

                var http = new HttpClient();
                var serverVersion = await http.GetStringAsync(AppConfig.DataUrl($"https://www.driving-data.example/lantevo/snapshot_version.txt?q={Guid.NewGuid().ToString()}"));
                if (int.TryParse(serverVersion, out _) && !serverVersion.Equals(App.Config.SnapshotsVersion))
                {
                    var data = await http.GetStringAsync(AppConfig.DataUrl($"https://www.driving-data.example/lantevo/snapshots.json?q={Guid.NewGuid().ToString()}"));
                    App.Config.ReloadSnapshots(serverVersion, data);
                }
                App.Config.LastSnapshotsVersionCheck = DateTime.Now;
            }
            catch (Exception exception)
            {
                SilentErrorHandling(exception);
            }
        }

        public ObservableCollection<Grouping<string, Snapshot>> GroupedSnapshots { get; set; }

        public void RefreshSnapshotFirstLevel()
        {
            // Keys come from Region_en or Region per App.IsEnglish; GroupBy keeps groups in the
            // order their first snapshot appears.
            var groups = App.Config.Snapshots.GroupBy(s => App.IsEnglish ? s.Region_en : s.Region).Select(g => new Grouping<string, Snapshot>(g.Key, g));
            GroupedSnapshots = new ObservableCollection<Grouping<string, Snapshot>>(groups);
            OnPropertyChanged(nameof(GroupedSnapshots));
        }

        public void LoadDetail(string region, double lat, double lon)
        {
            // Latitude and longitude are converted per snapshot inside the sort key; the query
            // runs once, when the collection copies it.
            var nearBy = App.Config.Snapshots.Where(s =>
                App.IsEnglish ?
                    s.Region_en.SafeEquals(region, true) :
                    s.Region.SafeEquals(region, true)
            ).OrderBy(s => Utils.Distance(s.Latitude.ToDouble(), s.Longitude.ToDouble(), lat, lon, 'K'));

            snaps = new ObservableCollection<Snapshot>(nearBy);
            OnPropertyChanged(nameof(Snapshots));
        }
    }
}
