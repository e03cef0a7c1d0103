/*
 * Exercises three service classes directly, without launching the app. It checks BEAM's stored
 * watch seconds and full video, DRM's session checks against the shared API server, and
 * AuthServices' login and subscription answers. Each test writes the UserData it needs through
 * Preferences and removes it at the end.
 */
using System.Threading.Tasks;
using MileTro.Services;
using Xamarin.Essentials;
using Xunit;

namespace MileTro.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// Reading AppHost.Api runs AppHost's static constructor, so the server is started and
        /// App.apiLink points at it before any service is called.
        /// </summary>
        static readonly BeamApi.Server Api = AppHost.Api;

        [Fact]
        public void BeamKeepsWatchSecondsAndFullVideoUntilReset()
        {
            var beam = new BEAM();
            beam.resetData();
            Assert.Equal(0, beam.getAccumulatedSecs());
            Assert.Equal("None", beam.getFullVid());

            beam.saveData(beam.SECOND(), 75);
            beam.saveData(beam.FULLVID(), fullVid: "movie-one");
            // Fresh instances read the same values, so the data is stored outside the object
            // rather than kept per instance.
            Assert.Equal(75, new BEAM().getAccumulatedSecs());
            Assert.Equal("movie-one", new BEAM().getFullVid());

            // Resetting with one key clears only that entry, so the full video survives.
            beam.resetData(beam.SECOND());
            Assert.Equal(0, beam.getAccumulatedSecs());
            Assert.Equal("movie-one", beam.getFullVid());
        }

        [Fact]
        public async Task DrmRefusesASecondDeviceAndFreesTheSessionWhenReleased()
        {
            Preferences.Set("UserData", AppHost.UserData("free.viewer@mail.example"));
            // Another device holds this email's session, so both checks must answer true until the
            // holder is cleared.
            Api.SetSessionHolder("free.viewer@mail.example", "another-device");

            var drm = new DRM();
            Assert.True(await drm.checkDrmStatus());
            Assert.True(await drm.checkDrmStatuS());

            Api.SetSessionHolder("free.viewer@mail.example", null);
            Assert.False(await drm.checkDrmStatus());
            Assert.False(await new DRM().checkDrmStatuS());
            Preferences.Remove("UserData");
        }

        [Fact]
        public async Task AuthServicesAnswerLoggedInAndSubscribedFromTheStoredUser()
        {
            var auth = new AuthServices();
            Preferences.Remove("UserData");
            Assert.False(auth.CheckIfUserLoggedIn());
            Assert.False(await auth.CheckIfUserSubscribed());

            Preferences.Set("UserData", AppHost.UserData("paid.viewer@mail.example"));
            // Both users are stored with IsSubscribed "0", so the different answers come from what
            // the server says for each email.
            Assert.True(auth.CheckIfUserLoggedInT());
            Assert.True(await auth.CheckIfUserSubscribed());

            Preferences.Set("UserData", AppHost.UserData("free.viewer@mail.example"));
            Assert.False(await auth.CheckIfUserSubscribed());
            Preferences.Remove("UserData");
        }
    }
}
