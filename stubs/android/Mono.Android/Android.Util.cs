// Stands in for Android.Util, Android.Text: log lines to stderr, sizes, attribute sets, display metrics.
using System;

namespace Android.Util
{
    public static partial class Log
    {
        /// <summary>
        /// Lines go to standard error rather than logcat, and the result is always 0, where Android
        /// returns the number of bytes written.
        /// </summary>
        static int Write(string level, string tag, string msg) { Console.Error.WriteLine($"{level}/{tag}: {msg}"); return 0; }
        public static int Debug(string tag, string msg) => Write("D", tag, msg);
    }

    public sealed partial class Size : Java.Lang.Object
    {
        public Size(int width, int height) { Width = width; Height = height; }
        public int Width { get; }
        public int Height { get; }
        public override string ToString() => $"{Width}x{Height}";
    }

    public partial interface IAttributeSet { }

    public partial class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; }
        public float ScaledDensity { get; set; }
        public int DensityDpi { get; set; }
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }

        /// <summary>A portrait phone (1080x1920 px at 3x) or, for "tablet", a portrait tablet (1600x2560 px at 2x).</summary>
        public static DisplayMetrics ForIdiom(string idiom) =>
            string.Equals(idiom, "tablet", StringComparison.OrdinalIgnoreCase)
                ? new DisplayMetrics { Density = 2, ScaledDensity = 2, DensityDpi = 320, WidthPixels = 1600, HeightPixels = 2560 }
                : new DisplayMetrics { Density = 3, ScaledDensity = 3, DensityDpi = 480, WidthPixels = 1080, HeightPixels = 1920 };
    }
}

namespace Android.Text
{
    public enum JustificationMode { InterWord = 1 }

    public partial class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string text, int start, int before, int after) { Text = text; Start = start; BeforeCount = before; AfterCount = after; }
        public string Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }
}
