/*
 * Code-behind for the home page with a three-item bottom tab bar (Live, VOD, Trailers) that drives
 * the TabViewContent carousel. Tapping a tab moves the carousel, and a carousel position change
 * recolors the matching icon and label. On construction it shows the login/signup grid only when
 * no "UserData" preference exists, and starts a one-per-session fetch of the category list, cached
 * as raw text in Application.Current.Properties under "categoryListCache". The Login and Signup
 * buttons push modal pages onto the master-detail Detail navigation unless that page type is
 * already on top.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using MileTro.Models;
using MileTro.Views.Account;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CarouselView.FormsPlugin.Abstractions;
using System.Net.Http;

namespace MileTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPageCarousel : ContentPage
    {
        /// <summary>
        /// The default value is taken from FormatedNavTitle when the class is initialized, so it is
        /// the two-span "BEAM TV" title.
        /// </summary>
        public static readonly BindableProperty HomeTitleProperty = BindableProperty.Create("HomeTitle",
            typeof(FormattedString), typeof(ViewLiveTv), FormatedNavTitle, BindingMode.TwoWay);

        public FormattedString HomeTitle
        {
            get { return (FormattedString)GetValue(HomeTitleProperty); }
            set { SetValue(HomeTitleProperty, value); }
        }

        /// <summary>
        /// Each read of the getter builds a new FormattedString with a white span and a red span,
        /// and the setter ignores any value assigned.
        /// </summary>
        public static FormattedString FormatedNavTitle
        {
            get
            {
                FormattedString navTitleFormat = new FormattedString()
                {
                    Spans =
                               {
                                   new Span {Text = "BEAM ", TextColor = Color.White},
                                   new Span {Text = "TV", TextColor = Color.Red}
                               }
                };

                return navTitleFormat;
            }

            set
            {

            }
        }

        /// <summary>
        /// NewStateParams is read once, when this field is initialized, so later assignments to
        /// NewStateParams do not change the registered default.
        /// </summary>
        public static readonly BindableProperty StateParamsProperty = BindableProperty.Create("StateParams",
                typeof(string), typeof(ViewLiveTv), NewStateParams, BindingMode.TwoWay);

        public string StateParams
        {
            get { return (string)GetValue(StateParamsProperty); }
            set { SetValue(StateParamsProperty, value); }
        }

        public static string NewStateParams { get; set; }

        /// <summary>
        /// InitializeComponent must run first because the calls after it use XAML-named elements.
        /// GetCategoryList is not awaited, so the constructor returns before any request finishes.
        /// </summary>
        public MainPageCarousel()
        {
            InitializeComponent();
            CheckIfUserLoggedIn();
            GetCategoryList();
        }

        private void CheckIfUserLoggedIn()
        {
            // Only the key's presence decides visibility. The stored string is still parsed, so a
            // value that is not a JSON object or array throws here.
            if (Preferences.ContainsKey("UserData"))
            {
                JContainer currentUser = (JContainer)JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty"));
                LoginSignupGrid.IsVisible = false;
            }
            else
            {
                LoginSignupGrid.IsVisible = true;
            }
        }

        #region Bottom Tab Bar (Live, Vod, Trailers) Tap events
        /// <summary>
        /// Tab indices 0, 1 and 2 must match the cases in Handle_PositionSelected.
        /// </summary>
        public void OnTappedLive(object sender, EventArgs args)
        {
            TabViewContent.Position = 0;
        }

        public void OnTappedVOD(object sender, EventArgs args)
        {
            TabViewContent.Position = 1;
        }

        public void OnTappedTrailers(object sender, EventArgs args)
        {
            TabViewContent.Position = 2;
        }
        #endregion Bottom Tab Bar (Live, Vod, Trailers) Tap events

        #region Handle Carousel Position Selected, ScrollChanged

        /// <summary>
        /// Each case tints one icon and its label yellow (ffff00) and the other two white. For
        /// example, position 1 makes VOD yellow and Live and Trailers white. Any position outside
        /// 0–2 leaves the colors unchanged.
        /// </summary>
        private void Handle_PositionSelected(object sender, PositionSelectedEventArgs e)
        {
            int newSelectedIndex = e.NewValue;

            switch (newSelectedIndex)
            {
                case 0:
                    // TintTransformation takes the hex digits without '#', while Color.FromHex
                    // below is given the leading '#'.
                    LiveIcon.Transformations = new List<FFImageLoading.Work.ITransformation>
                {
                    new TintTransformation("ffff00"),};
                    LiveText.TextColor = Color.FromHex("#ffff00");

                    VODIcon.Transformations = new List<FFImageLoading.Work.ITransformation>
                {
                    new TintTransformation("ffffff"),};
                    VODText.TextColor = Color.FromHex("#ffffff");

                    TrailerIcon.Transformations = new List<FFImageLoading.Work.ITransformation>
                {
                    new TintTransformation("ffffff"),};
                    TrailerText.TextColor = Color.FromHex("#ffffff");
                    break;
                case 1:
                    LiveIcon.Transformations = new List<FFImageLoading.Work.ITransformation>
                {
                    new TintTransformation("ffffff"),};
                    LiveText.TextColor = Color.FromHex("#ffffff");

                    VODIcon.Transformations = new List<FFImageLoading.Work.ITransformation>
                {
                    new TintTransformation("ffff00"),};
                    VODText.TextColor = Color.FromHex("#ffff00");

                    TrailerIcon.Transformations = new List<FFImageLoading.Work.ITransformation>
                {
                    new TintTransformation("ffffff"),};
                    TrailerText.TextColor = Color.FromHex("#ffffff");
                    break;
                case 2:
                    LiveIcon.Transformations = new List<FFImageLoading.Work.ITransformation>
                {
                    new TintTransformation("ffffff"),};
                    LiveText.TextColor = Color.FromHex("#ffffff");

                    VODIcon.Transformations = new List<FFImageLoading.Work.ITransformation>
                {
                    new TintTransformation("ffffff"),};
                    VODText.TextColor = Color.FromHex("#ffffff");

                    TrailerIcon.Transformations = new List<FFImageLoading.Work.ITransformation>
                {
                    new TintTransformation("ffff00"),};
                    TrailerText.TextColor = Color.FromHex("#ffff00");
                    break;
            }
        }

        private void Handle_Scrolled(object sender, global::CarouselView.FormsPlugin.Abstractions.ScrolledEventArgs e)
        {
        }
        #endregion Handle Carousel Position Selected, ScrollChanged

        #region Login Signup
        /// <summary>
        /// Only the top of the modal stack is checked. Repeated taps while Login is showing push
        /// nothing, but a Login lying beneath another modal does not prevent pushing a new one.
        /// </summary>
        private async void Login_Pressed(object sender, EventArgs e)
        {
            var modalStack = App.MasterDetail.Detail.Navigation.ModalStack;

            if (modalStack.Count == 0 || modalStack.Last().GetType() != typeof(Login))
            {
                await App.MasterDetail.Detail.Navigation.PushModalAsync(new Login());
            }
        }

        private async void Login_Clicked(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Uses the same top-of-stack rule as Login_Pressed, with Signup as the page type.
        /// </summary>
        private async void Signup_Pressed(object sender, EventArgs e)
        {
            var modalStack = App.MasterDetail.Detail.Navigation.ModalStack;
            if (modalStack.Count == 0 || modalStack.Last().GetType() != typeof(Signup))
            {
                await App.MasterDetail.Detail.Navigation.PushModalAsync(new Signup());
            }
        }

        private async void Signup_Clicked(object sender, EventArgs e)
        {
        }

        #endregion Login Signup

        #region Get CategoryList Request
        /// <summary>
        /// The work is only scheduled on the main thread, so the returned Task completes as soon as
        /// it is queued, not when the request ends. The request is made only while no cache entry
        /// exists. Network or parse exceptions are swallowed by the catch blocks, and a failed
        /// status stores nothing, so a later page construction tries again.
        /// </summary>
        private async Task GetCategoryList()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    if (!Application.Current.Properties.ContainsKey("categoryListCache"))
                    {
                        try
                        {
                            HttpResponseMessage response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-category-list"));
                            if (response.IsSuccessStatusCode)
                            {
                                string responseString = await response.Content.ReadAsStringAsync();
                                // The raw string is cached before it is parsed. A body that
                                // JObject.Parse rejects is therefore kept in the cache, and the
                                // exception is swallowed.
                                Application.Current.Properties.Add("categoryListCache", responseString); // cache
                                JObject JOForm = JObject.Parse(responseString);
                                var categoryDeserializeObject = (JContainer)JsonConvert.DeserializeObject(responseString);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }

                }
                catch (Exception)
                {
                }
            });
        }

        #endregion Get CategoryList Request
    }
}
