// Stand-in for MarcTron's AdMob banner view (assembly Plugin.MtAdmob): a plain Forms View that records the ad
// unit it is given. Requesting and drawing an ad is the device's work; AdsClicked is raised by Click().
using System;
using Xamarin.Forms;

namespace MarcTron.Plugin.Controls
{
    public class MTAdView : View
    {
        public static readonly BindableProperty AdsIdProperty =
            BindableProperty.Create(nameof(AdsId), typeof(string), typeof(MTAdView), null);

        public string AdsId { get => (string)GetValue(AdsIdProperty); set => SetValue(AdsIdProperty, value); }

        public event EventHandler AdsClicked;

        // What a user's tap on the banner does.
        public void Click() => AdsClicked?.Invoke(this, EventArgs.Empty);
    }
}
