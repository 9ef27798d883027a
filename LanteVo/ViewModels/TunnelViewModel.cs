/*
 * Builds the cross-harbour journey board: RefreshEstimation fetches estimations and locations,
 * splits estimations by location-id prefix, sets the three tunnel labels in the current language
 * and fills ToKL and ToHK through Setup. Each TunnelEstimate carries the name, position and the
 * WH, CH and EH values with their colours, and GetDescription joins the available values with
 * those labels, so it needs RefreshEstimation to have run first. Unlike the other view models,
 * fetch errors here are not caught and reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using LanteVo.Helpers;
using Xamarin.Forms;

namespace LanteVo.ViewModels
{
    public class TunnelViewModel : BaseViewModel
    {
        public ObservableCollection<TunnelEstimate> ToKL { get; private set; }
        public ObservableCollection<TunnelEstimate> ToHK { get; private set; }

        public async Task RefreshEstimation()
        {
            var svc = new CrossHarbourWrapper();
            var data = await svc.GetEstimation();

            // Ids starting with "H" feed ToKL and ids starting with "K" feed ToHK; ids with any
            // other prefix are left out.
            var eastern = data.Estimations.Where(x => x.loc_id.StartsWith("H"));
            var western = data.Estimations.Where(x => x.loc_id.StartsWith("K"));

            if (App.IsEnglish)
            {
                West = "West";
                Eastern = "East";
                Central = "Cross-Harbour";
            }
            else
            {
                West = "西隧";
                Eastern = "東隧";
                Central = "紅隧";
            }
            // The labels are plain properties, so these calls are what make bound views refresh
            // them.
            OnPropertyChanged(nameof(West));
            OnPropertyChanged(nameof(Eastern));
            OnPropertyChanged(nameof(Central));

            ToKL = new ObservableCollection<TunnelEstimate>();
            Setup(ToKL, eastern, data);
            OnPropertyChanged(nameof(ToKL));

            ToHK = new ObservableCollection<TunnelEstimate>();
            Setup(ToHK, western, data);
            OnPropertyChanged(nameof(ToHK));
        }

        /// <summary>
        /// Each part is written as ", label: value" and the first two characters dropped; e.g. WH
        /// "12", CH "--", EH "8" in English gives "West: 12, East: 8", and all "--" gives an empty
        /// string.
        /// </summary>
        public string GetDescription(TunnelEstimate estimate)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (!estimate.WH.Equals("--"))
                sb.AppendFormat(", {0}: {1}", West, estimate.WH);
            if (!estimate.CH.Equals("--"))
                sb.AppendFormat(", {0}: {1}", Central, estimate.CH);
            if (!estimate.EH.Equals("--"))
                sb.AppendFormat(", {0}: {1}", Eastern, estimate.EH);
            if (sb.Length > 2)
                sb.Remove(0, 2);
            return sb.ToString();
        }

        private void Setup(ObservableCollection<TunnelEstimate> list, IEnumerable<CrossTunnelLocation> source, CrossTunnelEstimation e)
        {
            foreach (var item in source)
            {
                TunnelEstimate te = new TunnelEstimate();

                // An estimation with no matching location is still added as an empty entry, while
                // a location already in the list is skipped.
                var loc = e.Locations.FirstOrDefault(x => x.loc_id.Equals(item.loc_id));
                if (loc != null)
                {
                    var dup = list.FirstOrDefault(x => loc.loc_id.Equals(x.Id));
                    if (dup != null)
                        continue;

                    te.Id = loc.loc_id;
                    if (App.IsEnglish)
                        te.Name = loc.en_name;
                    else
                        te.Name = loc.tc_name;

                    te.Latitude = loc.lat;
                    te.Longitude = loc.lon;

                    // Each destination defaults to "--" and leaves its colour unset when missing;
                    // a found one shows journey_data and the colour for its color_id.
                    var wh = item.data.FirstOrDefault(x => x.destination_id.SafeEquals("WH", true));
                    te.WH = "--";
                    if (wh != null)
                    {
                        te.WH = wh.journey_data.ToString();
                        te.WHColor = GetColor(wh.color_id);
                    }

                    var ch = item.data.FirstOrDefault(x => x.destination_id.SafeEquals("CH", true));
                    te.CH = "--";
                    if (ch != null)
                    {
                        te.CH = ch.journey_data.ToString();
                        te.CHColor = GetColor(ch.color_id);
                    }

                    var eh = item.data.FirstOrDefault(x => x.destination_id.SafeEquals("EH", true));
                    te.EH = "--";
                    if (eh != null)
                    {
                        te.EH = eh.journey_data.ToString();
                        te.EHColor = GetColor(eh.color_id);
                    }
                }

                list.Add(te);
            }
        }

        public string West { get; set; }
        public string Central { get; set; }
        public string Eastern { get; set; }

        /// <summary>
        /// Colour ids 1, 2 and 3 give red, the custom hex shade and green; any other id, including
        /// 0, gives gray.
        /// </summary>
        Color GetColor(int id)
        {
            switch (id)
            {
                case 1:
                    return Color.Red;
                case 2:
                    return Color.FromHex("#d7b800");
                case 3:
                    return Color.Green;
                default:
                    return Color.Gray;
            }
        }
    }

    public partial class TunnelEstimate : ObservableObject
    {
        string name = string.Empty;
        string wh = string.Empty;
        string ch = string.Empty;
        string eh = string.Empty;

        /// <summary>
        /// Location id that Setup compares to skip duplicates; unlike the text fields it raises no
        /// change notification.
        /// </summary>
        public string Id { get; set; }

        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public string WH
        {
            get { return wh; }
            set { SetProperty(ref wh, value); }
        }

        public string CH
        {
            get { return ch; }
            set { SetProperty(ref ch, value); }
        }

        public string EH
        {
            get { return eh; }
            set { SetProperty(ref eh, value); }
        }
    }
}
