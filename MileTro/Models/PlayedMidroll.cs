/*
 * Pairs an ad numbering value with a flag recording whether that ad has already played.
 */
namespace MileTro.Models
{
    public class PlayedMidroll
    {
        public string numbering { get; set; }
        public bool alreadyplayed { get; set; }
    }
}
