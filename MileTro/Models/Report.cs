/*
 * Carries one ad event report: which ad it was, the action taken and when, and the viewer's email
 * and location. Every value is a string.
 */
namespace MileTro.Models
{
    public class Report
    {
        public string ad_table_id { get; set; }
        public string ad_type { get; set; }
        public string skippable { get; set; }
        public string permalink { get; set; }
        public string ad_server_type { get; set; }
        /// <summary>
        /// action and date_time are free text; nothing here checks their format.
        /// </summary>
        public string action { get; set; }
        public string date_time { get; set; }
        public string email { get; set; }
        public string content_name { get; set; }
        public string country { get; set; }
        public string region { get; set; }
        public string city { get; set; }
        public string provider_name { get; set; }
        public string source { get; set; }
    }
}
