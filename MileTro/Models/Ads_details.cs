/*
 * Describes one ad entry: its type, play order, skip flag, source URL and timing text.
 */
namespace MileTro.Models
{
    public class Ads_details
    {
        public string type { get; set; }
        public int order { get; set; }
        public bool skippable { get; set; }
        public string url { get; set; }
        public string time { get; set; }
    }
}
