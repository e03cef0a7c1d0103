/*
 * Plain data holder for a live channel, with auto-properties and no change notification, so bound
 * views don't update when a property changes after binding.
 */
using System.Drawing;

namespace MileTro.Models
{
    public class UnivLiveTvModel
    {
        public string ImageUrl { get; set; }
        public string VideoUrl { get; set; }
        public string LiveChannelName { get; set; }
        public string Permalink { get; set; }
        public string Description { get; set; }
        public string ChannelStatus { get; set; }
        public string ColorStatus { get; set; }
        public Color OutlineColor { get; set; }
        public string BannerUrl { get; set; }
    }
}
