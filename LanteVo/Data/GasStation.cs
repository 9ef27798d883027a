/*
 * Describes a fuel station read from JSON, with a default form and an _en form of each text field.
 * LocalTitle and LocalAddress pick a form by App.IsEnglish each time they are read. Distince is
 * not read from JSON, so it stays 0 until other code sets it.
 */
using LanteVo.ViewModels;
using Newtonsoft.Json;

namespace LanteVo.Data
{
    public class GasStation : ObservableObject
    {
        public string Title { get; set; }

        public string Title_en { get; set; }

        public string Subtype { get; set; }

        public string Subtitle { get; set; }

        public string Subtitle_en { get; set; }

        public double Lat { get; set; }

        public double Lng { get; set; }

        public string Address { get; set; }

        public string Address_en { get; set; }

        public string Phone { get; set; }

        [JsonIgnore]
        public double Distince { get; set; }


        [JsonIgnore]
        public string LocalDistince 
        {
            get
            {
                // The cast truncates, so a Distince of 152.9 shows as 152, followed by the
                // TEXT_METER text.
                return string.Format("{0}{1}",(int)Distince, Resx.AppResources.TEXT_METER);
            }
        }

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


    }
}
