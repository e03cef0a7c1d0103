// Stand-in for FFImageLoading's Forms CachedImage (assembly FFImageLoading.Forms): a plain Forms Image that also
// keeps the loading options the app sets (downsampling, placeholder, cache, retries, transformations).
// Fetching, caching and decoding are the device's work, so the options are only held.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace FFImageLoading.Work
{
    // A change applied to a loaded image (tint, rounding ...).
    public interface ITransformation
    {
    }
}

namespace FFImageLoading.Forms
{
    // Turns a XAML string into the image source, as Forms does for Image.
    public class ImageSourceConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) => new Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString(value);
    }

    /// <summary>
    /// Derives from Forms Image, so Image's own Source, Aspect and layout apply. The library's
    /// CachedImage derives from View and declares such properties itself.
    /// </summary>
    public class CachedImage : Image
    {
        static BindableProperty P<T>(string name, T value = default) =>
            BindableProperty.Create(name, typeof(T), typeof(CachedImage), value);

        public static readonly BindableProperty DownsampleToViewSizeProperty = P<bool>(nameof(DownsampleToViewSize));
        public static readonly BindableProperty DownsampleWidthProperty = P<double>(nameof(DownsampleWidth));
        public static readonly BindableProperty DownsampleHeightProperty = P<double>(nameof(DownsampleHeight));
        public static readonly BindableProperty DownsampleUseDipUnitsProperty = P<bool>(nameof(DownsampleUseDipUnits));
        public static readonly BindableProperty LoadingPlaceholderProperty = P<ImageSource>(nameof(LoadingPlaceholder));
        public static readonly BindableProperty CacheDurationProperty = P<TimeSpan?>(nameof(CacheDuration));
        public static readonly BindableProperty RetryCountProperty = P<int>(nameof(RetryCount));
        public static readonly BindableProperty RetryDelayProperty = P<int>(nameof(RetryDelay));
        public static readonly BindableProperty LoadingDelayProperty = P<int?>(nameof(LoadingDelay));
        /// <summary>
        /// Transformations added here, such as TintTransformation, are kept in the list and never
        /// applied to the image.
        /// </summary>
        public static readonly BindableProperty TransformationsProperty = BindableProperty.Create(nameof(Transformations),
            typeof(List<Work.ITransformation>), typeof(CachedImage), null, defaultValueCreator: b => new List<Work.ITransformation>());

        public bool DownsampleToViewSize { get => (bool)GetValue(DownsampleToViewSizeProperty); set => SetValue(DownsampleToViewSizeProperty, value); }
        public double DownsampleWidth { get => (double)GetValue(DownsampleWidthProperty); set => SetValue(DownsampleWidthProperty, value); }
        public double DownsampleHeight { get => (double)GetValue(DownsampleHeightProperty); set => SetValue(DownsampleHeightProperty, value); }
        public bool DownsampleUseDipUnits { get => (bool)GetValue(DownsampleUseDipUnitsProperty); set => SetValue(DownsampleUseDipUnitsProperty, value); }
        public ImageSource LoadingPlaceholder { get => (ImageSource)GetValue(LoadingPlaceholderProperty); set => SetValue(LoadingPlaceholderProperty, value); }
        public TimeSpan? CacheDuration { get => (TimeSpan?)GetValue(CacheDurationProperty); set => SetValue(CacheDurationProperty, value); }
        public int RetryCount { get => (int)GetValue(RetryCountProperty); set => SetValue(RetryCountProperty, value); }
        public int RetryDelay { get => (int)GetValue(RetryDelayProperty); set => SetValue(RetryDelayProperty, value); }
        public int? LoadingDelay { get => (int?)GetValue(LoadingDelayProperty); set => SetValue(LoadingDelayProperty, value); }
        public List<Work.ITransformation> Transformations { get => (List<Work.ITransformation>)GetValue(TransformationsProperty); set => SetValue(TransformationsProperty, value); }
    }
}
