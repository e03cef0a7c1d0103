// Stands in for Google Mobile Ads (Android.Gms.Ads): banners keep their unit id, size and requests; no ad
// server is reachable headless, so every request ends in OnAdFailedToLoad(no fill) on the main looper.
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Gms.Ads
{
    public partial class AdSize : Java.Lang.Object
    {
        public AdSize(int width, int height) { Width = width; Height = height; }
        public int Width { get; }
        public int Height { get; }
        public static AdSize SmartBanner { get; } = new AdSize(-1, -2);
        public override string ToString() => this == SmartBanner ? "smart_banner" : $"{Width}x{Height}_as";
    }

    public partial class AdRequest : Java.Lang.Object
    {
        public const int ErrorCodeNoFill = 3;

        public partial class Builder : Java.Lang.Object
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public partial class AdListener : Java.Lang.Object
    {
        public virtual void OnAdLoaded() { }
        public virtual void OnAdFailedToLoad(int errorCode) { }
        public virtual void OnAdClosed() { }
    }

    public partial class AdView : ViewGroup
    {
        public AdView(Context context) : base(context) { }

        public AdSize AdSize { get; set; }
        public string AdUnitId { get; set; }
        public AdListener AdListener { get; set; }
        /// <summary>Every request this banner was asked to load.</summary>
        public List<AdRequest> Requests { get; } = new List<AdRequest>();

        public void LoadAd(AdRequest request)
        {
            Requests.Add(request);
            new Handler(Looper.MainLooper).Post(() => AdListener?.OnAdFailedToLoad(AdRequest.ErrorCodeNoFill));
        }
    }

    // Interstitial: like the banner, a load ends in OnAdFailedToLoad(no fill); Show() shows nothing unloaded.
    public partial class InterstitialAd : Java.Lang.Object
    {
        public InterstitialAd(Context context) { }
        public string AdUnitId { get; set; }
        public AdListener AdListener { get; set; }
        public List<AdRequest> Requests { get; } = new List<AdRequest>();

        public void LoadAd(AdRequest request)
        {
            Requests.Add(request);
            new Handler(Looper.MainLooper).Post(() => AdListener?.OnAdFailedToLoad(AdRequest.ErrorCodeNoFill));
        }

        public void Show() { }
    }
}
