/*
 * One company's fuel prices as read from JSON, with the diesel, regular and premium prices kept as
 * strings exactly as received. LocalCompanyName gives company_eng when App.IsEnglish is set and
 * company_chi otherwise, checked on each read.
 */
using LanteVo.ViewModels;
using Newtonsoft.Json;

namespace LanteVo.Data
{
    public class Price : ObservableObject
    {
        public string company_id { get; set; }
        public string company_alias { get; set; }
        public string company_eng { get; set; }
        public string company_chi { get; set; }
        public string diesel { get; set; }
        public string regular { get; set; }
        public string premium { get; set; }

        [JsonIgnore]
        public string LocalCompanyName
        {
            get
            {
                if (App.IsEnglish)
                {
                    return company_eng;
                }
                else
                {
                    return company_chi;
                }
            }
        }
    
    }
}
