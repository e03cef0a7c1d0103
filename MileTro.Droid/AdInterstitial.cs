/*
 * Android side of IAdInterstitial: ShowAd loads a Google interstitial and shows it once loaded.
 * getStatus tells whether an interstitial is on screen; once it closes (or none could be loaded)
 * mustAutoPlay answers true until setMustAutoPlay clears it, so the paused player resumes.
 */
using Android.Gms.Ads;
using MileTro.Droid;
using Xamarin.Forms;

[assembly: Dependency(typeof(AdInterstitial))]
namespace MileTro.Droid
{
    public class AdInterstitial : IAdInterstitial
    {
        static bool showing, autoPlay;

        public void ShowAd()
        {
            var ad = new InterstitialAd(Forms.Context) { AdUnitId = "ca-app-pub-3940256099942544/1033173712" };
            ad.AdListener = new Listener(ad);
            ad.LoadAd(new AdRequest.Builder().Build());
        }

        public bool getStatus() => showing;

        public bool mustAutoPlay() => autoPlay;

        public void setMustAutoPlay() => autoPlay = false;

        class Listener : AdListener
        {
            readonly InterstitialAd ad;
            public Listener(InterstitialAd ad) { this.ad = ad; }

            public override void OnAdLoaded() { showing = true; ad.Show(); }

            public override void OnAdClosed() { showing = false; autoPlay = true; }

            public override void OnAdFailedToLoad(int errorCode) => OnAdClosed();
        }
    }
}
