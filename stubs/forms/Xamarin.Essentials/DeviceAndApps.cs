// Stands in for Xamarin.Essentials' DeviceInfo, MainThread, Permissions, Share, Browser, Launcher, Geolocation and
// Geocoding. The idiom follows MILETRO_IDIOM (phone|tablet); the main thread is Xamarin.Forms'; what would open
// another app (share sheet, browser, launcher) is recorded in a list instead; the location comes from
// MILETRO_LOCATION ("lat,lon") and its address from MILETRO_PLACEMARK ("country;admin area;locality[;country code]").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public readonly struct DeviceIdiom : IEquatable<DeviceIdiom>
    {
        readonly string name;
        DeviceIdiom(string name) { this.name = name; }
        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");
        public static DeviceIdiom Tablet { get; } = new DeviceIdiom("Tablet");
        public bool Equals(DeviceIdiom other) => name == other.name;
        public override bool Equals(object obj) => obj is DeviceIdiom other && Equals(other);
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public static bool operator ==(DeviceIdiom a, DeviceIdiom b) => a.Equals(b);
        public static bool operator !=(DeviceIdiom a, DeviceIdiom b) => !a.Equals(b);
        public override string ToString() => name ?? "Unknown";
    }

    public static partial class DeviceInfo
    {
        public static DeviceIdiom Idiom =>
            string.Equals(Environment.GetEnvironmentVariable("MILETRO_IDIOM"), "tablet", StringComparison.OrdinalIgnoreCase) ? DeviceIdiom.Tablet : DeviceIdiom.Phone;
    }

    public static partial class MainThread
    {
        public static bool IsMainThread => !Xamarin.Forms.Device.IsInvokeRequired;
        public static void BeginInvokeOnMainThread(Action action) => Xamarin.Forms.Device.BeginInvokeOnMainThread(action);
        public static Task InvokeOnMainThreadAsync(Action action) => Xamarin.Forms.Device.InvokeOnMainThreadAsync(action);
        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) => Xamarin.Forms.Device.InvokeOnMainThreadAsync(funcTask);
    }

    /// <summary>The app only names this class in `using static`; its permission checks go through Plugin.Permissions.</summary>
    public static partial class Permissions
    {
    }

    public class ShareTextRequest
    {
        public ShareTextRequest() { }
        public ShareTextRequest(string text) { Text = text; }
        public ShareTextRequest(string text, string title) { Text = text; Title = title; }
        public string Title { get; set; }
        public string Subject { get; set; }
        public string Text { get; set; }
        public string Uri { get; set; }
        public System.Drawing.Rectangle PresentationSourceBounds { get; set; }
    }

    public static partial class Share
    {
        static readonly List<ShareTextRequest> requests = new List<ShareTextRequest>();

        /// <summary>Every share sheet the app asked for, oldest first.</summary>
        public static IReadOnlyList<ShareTextRequest> Requests { get { lock (requests) return requests.ToList(); } }

        public static Task RequestAsync(string text) => RequestAsync(new ShareTextRequest(text));
        public static Task RequestAsync(string text, string title) => RequestAsync(new ShareTextRequest(text, title));

        public static Task RequestAsync(ShareTextRequest request)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));
            lock (requests) requests.Add(request);
            return Task.CompletedTask;
        }
    }

    public enum BrowserLaunchMode { SystemPreferred = 0, External = 1 }

    public static partial class Browser
    {
        static readonly List<Uri> opened = new List<Uri>();

        /// <summary>Every address the app opened in a browser, oldest first.</summary>
        public static IReadOnlyList<Uri> Opened { get { lock (opened) return opened.ToList(); } }

        public static Task<bool> OpenAsync(string uri) => OpenAsync(new Uri(uri), BrowserLaunchMode.SystemPreferred);
        public static Task<bool> OpenAsync(string uri, BrowserLaunchMode launchMode) => OpenAsync(new Uri(uri), launchMode);

        public static Task<bool> OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            lock (opened) opened.Add(uri);
            return Task.FromResult(true);
        }
    }

    public static partial class Launcher
    {
        static readonly List<Uri> opened = new List<Uri>();

        /// <summary>Every address the app handed to another app, oldest first.</summary>
        public static IReadOnlyList<Uri> Opened { get { lock (opened) return opened.ToList(); } }

        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri));

        public static Task OpenAsync(Uri uri)
        {
            lock (opened) opened.Add(uri);
            return Task.CompletedTask;
        }
    }

    public class Location
    {
        public Location(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; Timestamp = DateTimeOffset.UtcNow; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Altitude { get; set; }
        public DateTimeOffset Timestamp { get; set; }
    }

    public class Placemark
    {
        public Location Location { get; set; }
        public string CountryCode { get; set; }
        public string CountryName { get; set; }
        public string AdminArea { get; set; }
        public string Locality { get; set; }
    }

    public static partial class Geolocation
    {
        /// <summary>The location MILETRO_LOCATION gives ("lat,lon"), or null when it is not set (no fix).</summary>
        public static Task<Location> GetLastKnownLocationAsync()
        {
            var parts = Environment.GetEnvironmentVariable("MILETRO_LOCATION")?.Split(',');
            if (parts?.Length == 2 && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var lon))
                return Task.FromResult(new Location(lat, lon));
            return Task.FromResult<Location>(null);
        }
    }

    public static partial class Geocoding
    {
        /// <summary>The address MILETRO_PLACEMARK gives for the position, or none when it is not set.</summary>
        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude)
        {
            var parts = Environment.GetEnvironmentVariable("MILETRO_PLACEMARK")?.Split(';');
            if (parts == null || parts.Length < 3)
                return Task.FromResult(Enumerable.Empty<Placemark>());
            var placemark = new Placemark
            {
                Location = new Location(latitude, longitude),
                CountryName = parts[0],
                AdminArea = parts[1],
                Locality = parts[2],
                CountryCode = parts.Length > 3 ? parts[3] : null,
            };
            return Task.FromResult<IEnumerable<Placemark>>(new[] { placemark });
        }
    }
}
