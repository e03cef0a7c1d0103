// Headless Xamarin.Forms platform services: Device calls land here (main-thread queue, timers, named font
// sizes, native sizes from the renderers or a text estimate, screen metrics, system styles, and a file
// store under MILETRO_DATA_DIR for Application.Properties and the isolated store).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    static class DataFolder
    {
        /// <summary>MILETRO_DATA_DIR, else a folder in the temp directory.</summary>
        public static string Path
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("MILETRO_DATA_DIR");
                dir = string.IsNullOrEmpty(dir) ? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "miletro-data") : dir;
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
    }

    sealed class HeadlessPlatformServices : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();

        public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;
        /// <summary>
        /// This is always Light here, whereas the Android platform services read the theme from the
        /// device's night-mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => new Handler(Looper.MainLooper).Post(action);
        public Ticker CreateTicker() => new HeadlessTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        /// <summary>
        /// This gives Color.Default for every name here, whereas the Android platform services map
        /// the platform's named colours to Android colours.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;
        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStore(Path.Combine(DataFolder.Path, "isolated"));
        public void QuitApplication() => MainLoop.RequestQuit();
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => HeadlessMeasure.GetNativeSize(view, widthConstraint, heightConstraint);

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 14,
            NamedSize.Medium => 17,
            NamedSize.Large => 22,
            NamedSize.Body => 16,
            NamedSize.Caption => 12,
            NamedSize.Header => 96,
            NamedSize.Title => 24,
            NamedSize.Subtitle => 16,
            _ => 14,
        };

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false) : null;
        }

        public void OpenUriAction(Uri uri) =>
            (Forms.Context ?? Android.App.Application.Context).StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri.ToString())));

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var handler = new Handler(Looper.MainLooper);
            long ms = (long)interval.TotalMilliseconds;
            // a timer ends with its application: once another one has started (a new process on a device), it stops
            var app = Application.Current;
            void Tick() { if (Application.Current == app && callback()) handler.PostDelayed(Tick, ms); }
            handler.PostDelayed(Tick, ms);
        }
    }

    /// <summary>Animation frames every 16 ms, delivered on the main thread.</summary>
    sealed class HeadlessTicker : Ticker
    {
        Timer timer;
        /// <summary>
        /// Frames here come from a thread-pool timer every 16 ms, posted to the main looper, rather
        /// than from an Android animator, so the device's animation scale and display refresh have
        /// no effect on them.
        /// </summary>
        protected override void EnableTimer() => timer ??= new Timer(_ => new Handler(Looper.MainLooper).Post(() => SendSignals()), null, 16, 16);
        protected override void DisableTimer() { timer?.Dispose(); timer = null; }
    }

    sealed class HeadlessDeviceInfo : Internals.DeviceInfo
    {
        static Android.Util.DisplayMetrics Metrics => Android.Content.Res.Resources.System.DisplayMetrics;
        public override Size PixelScreenSize => new Size(Metrics.WidthPixels, Metrics.HeightPixels);
        public override Size ScaledScreenSize => new Size(Metrics.WidthPixels / Metrics.Density, Metrics.HeightPixels / Metrics.Density);
        public override double ScalingFactor => Metrics.Density;
    }

    sealed class HeadlessSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary
        {
            [Device.Styles.TitleStyleKey] = LabelStyle(24),
            [Device.Styles.SubtitleStyleKey] = LabelStyle(16),
            [Device.Styles.BodyStyleKey] = LabelStyle(16),
            [Device.Styles.CaptionStyleKey] = LabelStyle(12),
            [Device.Styles.ListItemTextStyleKey] = LabelStyle(16),
            [Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(14),
        };

        static Style LabelStyle(double fontSize) => new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = fontSize } } };
    }

    /// <summary>Keeps Application.Properties in PropertyStore.forms in the data folder.</summary>
    sealed class PropertiesStore : IDeserializer
    {
        static string FilePath => Path.Combine(DataFolder.Path, "PropertyStore.forms");
        static DataContractSerializer Serializer => new DataContractSerializer(typeof(Dictionary<string, object>));

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            try
            {
                if (File.Exists(FilePath))
                {
                    using var stream = File.OpenRead(FilePath);
                    if (stream.Length > 0 && Serializer.ReadObject(stream) is IDictionary<string, object> values)
                        return Task.FromResult(values);
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Could not read Application.Properties: " + e.Message);
            }
            return Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>());
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            try
            {
                using var stream = File.Create(FilePath);
                Serializer.WriteObject(stream, new Dictionary<string, object>(properties));
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Could not save Application.Properties: " + e.Message);
            }
            return Task.CompletedTask;
        }
    }

    sealed class FolderStore : IIsolatedStorageFile
    {
        readonly string root;
        public FolderStore(string root) { this.root = root; Directory.CreateDirectory(root); }
        string Full(string path) => Path.Combine(root, path);
        public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Full(path)); return Task.CompletedTask; }
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(File.Open(Full(path), mode, access));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(File.Open(Full(path), mode, access, share));
    }

    /// <summary>Sizes of views: from the native view of a renderer, else a text estimate (see TextView.OnMeasure).</summary>
    static class HeadlessMeasure
    {
        static float Density => Android.Content.Res.Resources.System.DisplayMetrics.Density;

        internal static int ToPixels(double dp) => double.IsInfinity(dp) || double.IsNaN(dp) || dp <= 0 ? 0 : (int)Math.Round(dp * Density);

        public static SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var renderer = Platform.Android.Platform.GetRenderer(view);
            var px = renderer != null
                ? renderer.GetDesiredSize(ToPixels(widthConstraint), ToPixels(heightConstraint))
                : EstimatePixels(view, ToPixels(widthConstraint), ToPixels(heightConstraint));
            return new SizeRequest(new Size(px.Request.Width / Density, px.Request.Height / Density), new Size(px.Minimum.Width / Density, px.Minimum.Height / Density));
        }

        internal static SizeRequest EstimatePixels(VisualElement view, int widthPx, int heightPx)
        {
            if (view is Image || view is ImageButton)
                return new SizeRequest(new Size(0, 0));
            string text = view switch
            {
                Label l => l.FormattedText?.ToString() ?? l.Text,
                Button b => b.Text,
                Entry e => string.IsNullOrEmpty(e.Text) ? e.Placeholder : e.Text,
                Editor ed => string.IsNullOrEmpty(ed.Text) ? ed.Placeholder : ed.Text,
                SearchBar s => string.IsNullOrEmpty(s.Text) ? s.Placeholder : s.Text,
                Picker p => p.SelectedItem?.ToString() ?? p.Title,
                _ => null,
            };
            if (text == null && !(view is InputView) && !(view is Button) && !(view is Label))
                return new SizeRequest(new Size(40 * Density, 40 * Density));
            var context = Forms.Context ?? Android.App.Application.Context;
            var tv = view is InputView || view is SearchBar ? new Android.Widget.EditText(context) : new Android.Widget.TextView(context);
            tv.Text = text;
            if (view is IFontElement font)
                tv.TextSize = (float)font.FontSize;
            if (view is Button)
            {
                int pad = (int)(16 * Density);
                tv.SetPadding(pad, pad / 2, pad, pad / 2);
                tv.SetMinimumHeight((int)(48 * Density));
            }
            tv.Measure(widthPx, heightPx);
            return new SizeRequest(new Size(tv.MeasuredWidth, tv.MeasuredHeight));
        }
    }
}
