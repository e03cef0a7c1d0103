// Stands in for Android.Graphics and Android.Graphics.Drawables: colours, rectangles, typefaces and
// drawables as values (no rendering).
using System;
using System.Globalization;

namespace Android.Graphics
{
    public partial struct Color : IEquatable<Color>
    {
        public Color(int argb) { A = (byte)(argb >> 24); R = (byte)(argb >> 16); G = (byte)(argb >> 8); B = (byte)argb; }
        public Color(int r, int g, int b) : this(r, g, b, 255) { }
        public Color(int r, int g, int b, int a) { R = (byte)r; G = (byte)g; B = (byte)b; A = (byte)a; }

        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public int ToArgb() => (A << 24) | (R << 16) | (G << 8) | B;

        public static Color Transparent => new Color(0);
        public static Color Black => new Color(0, 0, 0);

        /// <summary>Parses #RRGGBB or #AARRGGBB.</summary>
        public static Color ParseColor(string colorString)
        {
            var hex = colorString?.TrimStart('#') ?? "";
            // Only the hex forms parse; Android's ParseColor also accepts colour names such as red
            // or navy, which throw here.
            if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v))
                throw new ArgumentException("Unknown color: " + colorString);
            return new Color((int)(hex.Length == 6 ? v | 0xFF000000 : v));
        }

        public bool Equals(Color other) => ToArgb() == other.ToArgb();
        public override bool Equals(object obj) => obj is Color c && Equals(c);
        public override int GetHashCode() => ToArgb();
        public override string ToString() => $"#{ToArgb():X8}";
    }

    public partial class Rect : Java.Lang.Object
    {
        public Rect() { }
        public int Left, Top, Right, Bottom;
        public void Set(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
    }

    public partial class Typeface : Java.Lang.Object
    {
        public static Typeface Default { get; } = new Typeface();
        /// <summary>The font file path inside the app's assets, when made from one.</summary>
        public string AssetPath { get; private set; }
        public static Typeface CreateFromAsset(Content.Res.AssetManager mgr, string path) => new Typeface { AssetPath = path };
    }
}

namespace Android.Graphics.Drawables
{
    public partial class Drawable : Java.Lang.Object
    {
        /// <summary>The resource id it was loaded from (0 when made in code).</summary>
        public int ResourceId { get; set; }
    }

    public partial class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; set; }
    }
}
