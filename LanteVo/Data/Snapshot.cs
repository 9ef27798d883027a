/*
 * An image entry read from JSON, with region, description and coordinates all kept as strings.
 * LocalDescription gives Description_en when App.IsEnglish is set and Description otherwise.
 * RefreshImageOnUI raises a change notice for Url without changing it, so any binding on Url is
 * evaluated again.
 */
using LanteVo.ViewModels;
using Newtonsoft.Json;

namespace LanteVo.Data
{
    public class Snapshot : ObservableObject
    {
        public string Key { get; set; }

        public string Region { get; set; }

        public string Region_en { get; set; }

       

        [JsonIgnore]
        public string LocalDescription
        {
            get
            {
                if (!App.IsEnglish)
                {
                    return Description;
                }
                else
                {
                    return Description_en;
                }
            }
        }


        public string Description { get; set; }

        public string Description_en { get; set; }

        public string Easting { get; set; }

        public string Northing { get; set; }

        public string Latitude { get; set; }

        public string Longitude { get; set; }

        public string Url { get; set; }


        public void RefreshImageOnUI()
        {
            OnPropertyChanged(nameof(Url));
        }

    }
}
