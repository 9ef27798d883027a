/*
 * Holds one day of a deserialized weather forecast, and the bulletin that lists those days. Title,
 * Date and Subtitle are worked out from the raw fields on each read and are kept out of JSON.
 * NotifyUI raises change notices for Title and Subtitle, because the plain auto-properties they
 * read raise none.
 */
using System;
using System.Globalization;
using LanteVo.ViewModels;
using Newtonsoft.Json;

namespace LanteVo.Data
{
    public class ForecastDetail : ObservableObject
    {
        public string forecast_date { get; set; }

        public int forecast_day_of_week { get; set; }

        [JsonIgnore]
        public string Title
        {
            get
            {
                return string.Format("{0} ({1})", Date.ToShortDateString(), Date.ToRelativeDate());
            }
        }

        [JsonIgnore]
        public DateTime Date
        {
            get
            {
                var provider = CultureInfo.InvariantCulture;
                // ParseExact accepts only the yyyyMMdd shape and throws on null or any other text,
                // so reading Title throws in those cases too.
                return DateTime.ParseExact(forecast_date, "yyyyMMdd", provider);
            }
        }

        public string wind_info { get; set; }

        public string wx_desc { get; set; }

        public int max_temp { get; set; }

        public int min_temp { get; set; }

        public int max_rh { get; set; }

        public int min_rh { get; set; }

        [JsonIgnore]
        public string Subtitle
        {
            get
            {
                // With min_temp 22, max_temp 27, min_rh 60 and max_rh 90, this gives "22 - 27°C,
                // 60 - 90%".
                return string.Format("{0} - {1}°C, {2} - {3}%", min_temp, max_temp, min_rh, max_rh);
            }
        }

        public string wx_icon { get; set; }

        public void NotifyUI()
        {
            OnPropertyChanged(nameof(Title));
            OnPropertyChanged(nameof(Subtitle));
        }
    }

    public class WeatherForecast
    {
        public string bulletin_datetime { get; set; }    
        public string general_situation { get; set; }
        public System.Collections.Generic.List<ForecastDetail> forecast_detail { get; set; }
    }

}
