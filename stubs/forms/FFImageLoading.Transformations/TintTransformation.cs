// Stand-in for FFImageLoading's TintTransformation (assembly FFImageLoading.Transformations): keeps the tint
// colour a CachedImage is to be drawn with; drawing it is the device's work.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class TintTransformation : ITransformation
    {
        public TintTransformation() { }
        public TintTransformation(string hexColor) { HexColor = hexColor; }

        public string HexColor { get; set; }
        public bool EnableSolidColor { get; set; }
    }
}
