/*
 * Defines two ad shapes. TestAds carries a full ad record with every value as text plus an
 * already_played flag. RootObject wraps a list of Ads_details under ads_details.
 */
using System.Collections.Generic;

namespace MileTro.Models
{
    public class TestAds
    {
        public string id { get; set; }
        public string ad_type { get; set; }
        /// <summary>
        /// skippable is a string here but a bool in Ads_details, so moving values between the two
        /// needs parsing.
        /// </summary>
        public string skippable { get; set; }
        public string permalink { get; set; }
        public string ad_time { get; set; }
        public string ad_table_id { get; set; }
        public string ad_tag_url { get; set; }
        public string ad_source { get; set; }
        public string ad_url_link { get; set; }
        public string ad_server_type { get; set; }
        public string ads_settings_status { get; set; }
        public string ad_status { get; set; }
        public string created_by { get; set; }
        public string created_date { get; set; }
        public string updated_by { get; set; }
        public string updated_date { get; set; }
        public string content_name { get; set; }
        public string provider_name { get; set; }
        public string numbering { get; set; }
        /// <summary>
        /// This is the only field not stored as text; it starts false until set.
        /// </summary>
        public bool already_played { get; set; }
    }

    public class RootObject
    {
        public List<Ads_details> ads_details { get; set; }
    }
}
