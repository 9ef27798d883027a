/*
 * Describes a place read from JSON, with a default form and an _en form of title, subtitle and
 * address. LocalTitle and LocalAddress choose between those forms by App.IsEnglish on every read.
 * Distince is left out of JSON and stays 0 until set. LocalDistince truncates it to an int, so
 * 87.6 becomes 87, then appends the TEXT_METER text.
 */
using Newtonsoft.Json;

namespace LanteVo.Data
{
    public class Place
    {
        

        [JsonIgnore]
        public string LocalTitle
        {
            get
            {
                if(App.IsEnglish)
                {
                    return Title_en;
                }

                return Title;
            }     
        }

        public string Title { get; set; }

        public string Title_en { get; set; }

        public string Subtitle { get; set; }

        public string Subtitle_en { get; set; }

        public double Lat { get; set; }

        public double Lng { get; set; }

        public string Address { get; set; }
        public string Address_en { get; set; }

        [JsonIgnore]
        public string LocalAddress
        {
            get
            {
                if (App.IsEnglish)
                {
                    return Address_en;
                }

                return Address;
            }
        }


        [JsonIgnore]
        public double Distince { get; set; }


        [JsonIgnore]
        public string LocalDistince
        {
            get
            {
                return string.Format("{0}{1}", (int)Distince, Resx.AppResources.TEXT_METER);
            }
        }
    }
}
