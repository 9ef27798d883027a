/*
 * Fetches and deserializes a JSON estimate of tunnel journeys. GetEstimation downloads the feed
 * through AppConfig.DataUrl, reports any failure to App Center Crashes, and rethrows it so callers
 * still see the error. The result pairs a list of locations, each with an id, coordinates and
 * names, with a list of estimates keyed by loc_id. Each estimate lists destinations with a capture
 * time, journey_type, journey_data, color_id and text.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using LanteVo.Data;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;

namespace LanteVo.Helpers
{
    public class CrossHarbourWrapper
    {
        public CrossHarbourWrapper()
        {

        }

        public async Task<CrossTunnelEstimation> GetEstimation()
        {
            try
            {
                // The new Guid in the query makes every URL unique, so no cache along the way can
                // return an old copy.
                var apiurl = AppConfig.DataUrl(string.Format("https://www.app-data.example/lantevo/tunels.json?qqq={0}", Guid.NewGuid().ToString()));
                var httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.ExpectContinue = false;
                var content = await httpClient.GetStringAsync(apiurl);
                return JsonConvert.DeserializeObject<CrossTunnelEstimation>(content);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                // A bare throw rethrows the same exception with its original stack trace.
                throw;
            }
        }
    }


    public class CrossTunnelLocation
    {
        public string loc_id { get; set; }
        public List<CrossTunnelDestination> data { get; set; }
    }

    public class CrossTunnelDestination
    {
        public string destination_id { get; set; }
        public DateTime capture_date { get; set; }
        public int journey_type { get; set; }
        public int journey_data { get; set; }
        public int color_id { get; set; }
        public string journey_desc { get; set; }
    }

    public class CrossTunnelLocationInfo
    {
        public string loc_id { get; set; }
        public double lat { get; set; }
        public double lon { get; set; }
        public string en_name { get; set; }
        public string tc_name { get; set; }
        public string sc_name { get; set; }
    }

    public class CrossTunnelEstimation
    {
        public List<CrossTunnelLocationInfo> Locations { get; set; }
        public List<CrossTunnelLocation> Estimations { get; set; }
    }


}
