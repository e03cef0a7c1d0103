using Android.Gms.Analytics;
using MileTro.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace MileTro.Tests
{
    public class StartTests
    {
        [Fact]
        public void S1_PhoneStartShowsTheDrawerHomeAndStoresTheTrackingId()
        {
            Assert.IsType<HomeSFNavigationDrawer>(AppHost.Start("phone"));
            Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => Application.Current.Properties.ContainsKey("GATrackingID")), AppHost.Wait));
            Assert.Equal("UA-000000-1", MainLoop.Invoke(() => Application.Current.Properties["GATrackingID"]));
        }

        [Fact]
        public void S2_TabletStartShowsTheTabletHome()
        {
            Assert.IsType<HomeTabletView>(AppHost.Start("tablet"));
            Assert.Equal(TargetIdiom.Tablet, Device.Idiom);
        }
    }
}
