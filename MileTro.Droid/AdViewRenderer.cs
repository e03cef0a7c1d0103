/*
 * Renders the shared AdControlView as a native banner. When the renderer first gets an element, it
 * builds one AdView, requests an ad and installs that AdView as the native control. A listener
 * nested in the renderer sets the static loaded flag on success or failure, and bannerLoaded
 * reports that flag back.
 */
using Android.Content;
using Android.Gms.Ads;
using MileTro;
using MileTro.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(AdControlView), typeof(MileTro.Droid.AdViewRenderer))]
namespace MileTro.Droid
{
    public class AdViewRenderer : ViewRenderer<AdControlView, AdView>
    {
      /// <summary>
      /// Static, so one flag is shared by every renderer instance, and the last banner to report a
      /// load or a failure sets it.
      /// </summary>
      public static bool loaded = false;
        string adUnitId = string.Empty;

        AdSize adSize =AdSize.SmartBanner;
        Context context;

        AdView adView;

        public AdViewRenderer(Context context) : base(context)
        {
            this.context = context;
            
        }

        public bool bannerLoaded()
        {
            return loaded;
        }

        class BannerAdListener : Android.Gms.Ads.AdListener
        {
            AdViewRenderer that;
            public BannerAdListener(AdViewRenderer t) : base()
            {
                this.that =t;
            }

            public override void OnAdFailedToLoad(int errorCode)
            {
                base.OnAdFailedToLoad(errorCode);
                // adView is already set by now, so this returns the existing banner rather than
                // building or requesting a new one.
                that.CreateNativeAdControl();
                loaded = false;
            }

            public override void OnAdLoaded()
            {
                base.OnAdLoaded();

                Android.Util.Log.Debug("AdViewRenderer", "Banner ads loaded.");
                loaded = true;
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<AdControlView> e)
        {
            base.OnElementChanged(e);
            // Control is null only before SetNativeControl has run, so the banner is built once
            // per renderer even when the element changes.
            if (Control == null)
            {                
                    CreateNativeAdControl();
                    SetNativeControl(adView);                
            }
        }

        private AdView CreateNativeAdControl()
        {
            // This guard makes repeated calls return the same banner; without it, each call would
            // create and request another AdView.
            if (adView != null)
            {
                return adView;
            }
            adUnitId = "ca-app-pub-3940256099942544/6300978111";
            
            adView = new AdView(context);
            adView.AdSize = adSize;
            adView.AdUnitId = adUnitId;
            adView.LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(
                Android.Views.ViewGroup.LayoutParams.WrapContent,
                Android.Views.ViewGroup.LayoutParams.WrapContent);
            adView.LoadAd(new AdRequest.Builder().Build());
            adView.AdListener =new BannerAdListener(this);

            return adView;
        }
    }
}
