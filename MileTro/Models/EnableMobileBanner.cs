/*
 * Holds a mobile banner setting record: its id, its emba_status text and details of its last
 * update.
 */
namespace MileTro.Models
{
    public class EnableMobileBanner
    {
        public string id { get; set; }
        public string emba_status { get; set; }
        public string updated_by { get; set; }
        public string updated_date { get; set; }
    }
}
