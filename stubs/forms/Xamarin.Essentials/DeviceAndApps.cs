// Stands in for Xamarin.Essentials' DeviceInfo, Permissions, Share, Browser, Geolocation and Geocoding. The share
// sheet the app asks for is recorded in a list instead; no browser opens headless (OpenAsync answers that it did);
// the location comes from MILETRO_LOCATION ("lat,lon") and its address from MILETRO_PLACEMARK
// ("country;admin area;locality[;country code]").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>The app only names this class in a `using` alias.</summary>
    public static partial class DeviceInfo
    {
    }

    /// <summary>The app only names this class in `using static`; its permission checks go through Plugin.Permissions.</summary>
    public static partial class Permissions
    {
    }

    public class ShareTextRequest
    {
        public ShareTextRequest() { }
        public string Title { get; set; }
        public string Text { get; set; }
        public string Uri { get; set; }
        public System.Drawing.Rectangle PresentationSourceBounds { get; set; }
    }

    public static partial class Share
    {
        static readonly List<ShareTextRequest> requests = new List<ShareTextRequest>();

        /// <summary>Every share sheet the app asked for, oldest first.</summary>
        public static IReadOnlyList<ShareTextRequest> Requests { get { lock (requests) return requests.ToList(); } }

        public static Task RequestAsync(ShareTextRequest request)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));
            lock (requests) requests.Add(request);
            return Task.CompletedTask;
        }
    }

    public enum BrowserLaunchMode { SystemPreferred = 0 }

    public static partial class Browser
    {
        public static Task<bool> OpenAsync(string uri, BrowserLaunchMode launchMode) => OpenAsync(new Uri(uri), launchMode);

        public static Task<bool> OpenAsync(Uri uri, BrowserLaunchMode launchMode) => Task.FromResult(true);
    }

    public class Location
    {
        public Location(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; Timestamp = DateTimeOffset.UtcNow; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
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
