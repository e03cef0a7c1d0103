// Stand-in for MarcTron's AdMob banner view (assembly Plugin.MtAdmob): a plain Forms View that records the ad
// unit it is given. Requesting and drawing an ad, and the taps that raise AdsClicked, are the device's work.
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
    }
}
