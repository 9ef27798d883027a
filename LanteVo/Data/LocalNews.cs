/*
 * Models news notices deserialized from JSON, with English and tc forms of subject and message.
 * Content picks the message by App.IsEnglish each time it is read. RelativeTime passes exp_ts
 * through ExtensionMethods.FromUTC, then turns the result into relative text. NewsList wraps a
 * list of notices, and NewsBody is a plain type and value pair.
 */
using LanteVo.ViewModels;
using Newtonsoft.Json;

namespace LanteVo.Data
{
    public class LocalNews : ObservableObject 
    {
        public int id { get; set; }
        public string subject_en { get; set; }
        public string subject_tc { get; set; }
        public string msg_en { get; set; }
        public string msg_tc { get; set; }

        [JsonIgnore]
        public string Content
        {
            get
            {
                if(App.IsEnglish)
                {
                    return msg_en;
                }

                return msg_tc;
            }
        }

        public long exp_ts { get; set; }

        [JsonIgnore]
        public string RelativeTime
        {
            get
            {
                return ExtensionMethods.ToRelativeTime(ExtensionMethods.FromUTC(exp_ts));
            }
        }


        public string source_id { get; set; }
    }

    public class NewsBody
    {
        public string type { get; set; }
        public string val { get; set; }
    }

    public class NewsList
    {
        public System.Collections.Generic.List<LocalNews> notifications { get; set; }
    }
}
