/*
 * Members of the tablet trailer player that its pieces use but none of them holds. Each follows the
 * member of the same name in the sibling tablet views (PlayVODTabletView, TrailersTabletView,
 * VODTabletView): the login state of the navigation bar, the item tiles, the VOD rows, the share /
 * watch now popup, the premium (a-la-carte) prompt, the end-of-trailer prompt and the view-log bodies.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using FormsControls.Base;
using MileTro.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace MileTro.Views.TabletView
{
    public partial class PlayTrailersTabletView : ContentPage, IAnimationPage
    {
        // The rows of the share / watch now popup (openSocializingTools) and their taps.
        Label shareLabel = new Label(), watchLabel = new Label();
        /// <summary>
        /// GeneratePopupLayout attaches OnShare_Tapped to the first recognizer and
        /// PlayTrailerBtn_Tapped to the second. Each further call would attach the handler again,
        /// so one tap would then run it more than once.
        /// </summary>
        TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer(), watchNowPopup_Tapped = new TapGestureRecognizer();

        // The VOD item chosen in the popup (ContentPartnersVideoShare_Tapped).
        public string CPPermalink { get; set; }
        /// <summary>
        /// Both are derived from CPPermalink in ContentPartnersVideoShare_Tapped, so they are only
        /// meaningful after a VOD tile's share image has been tapped.
        /// </summary>
        public string ContentPartner { get; set; }
        public string ContentPartnerName { get; set; }

        /// <summary>Body of /content/update-view-logs.</summary>
        public class UpdateViewLog
        {
            /// <summary>
            /// The constructor only stores its five arguments. Default Newtonsoft serialization
            /// writes these property names unchanged as the JSON keys, and writes each TimeSpan as
            /// an "hh:mm:ss" style string.
            /// </summary>
            public UpdateViewLog(string muviID, string streamID, TimeSpan position, TimeSpan currentPlaybackTime, string videoStatus)
            {
                this.muviID = muviID;
                this.streamID = streamID;
                this.position = position;
                this.currentPlaybackTime = currentPlaybackTime;
                this.videoStatus = videoStatus;
            }
            public string muviID { get; set; }
            public string streamID { get; set; }
            public TimeSpan position { get; set; }
            public TimeSpan currentPlaybackTime { get; set; }
            public string videoStatus { get; set; }
        }

        /// <summary>Body of /content/update-watch-history.</summary>
        public class UpdateWatchHistory
        {
            /// <summary>
            /// viewdDate is a plain string, so whoever builds the body decides its date format.
            /// </summary>
            public UpdateWatchHistory(string muviID, string viewdDate, string userEmail)
            {
                this.muviID = muviID;
                this.viewdDate = viewdDate;
                this.userEmail = userEmail;
            }
            public string muviID { get; set; }
            public string viewdDate { get; set; }
            public string userEmail { get; set; }
        }

        /// <summary>The tiles of the trailer, VOD and (in the XAML) channel lists.</summary>
        void SetItemTemplates()
        {
            // Each trailer list gets its own template from CreateTrailerItemTemplate. The two VOD
            // rows wrap the LoadVideoItemTemplate method, which the DataTemplate calls to build
            // each tile.
            TrailerList.ItemTemplate = CreateTrailerItemTemplate();
            TrailerList2.ItemTemplate = CreateTrailerItemTemplate();
            VODPilipinasHDRow.ItemTemplate = new DataTemplate(LoadVideoItemTemplate);
            VODIslandLivingRow.ItemTemplate = new DataTemplate(LoadVideoItemTemplate);
        }

        /// <summary>
        /// The login/signup grid and the search control are always set to opposite visibility:
        /// guests see the grid, logged-in users see search.
        /// </summary>
        bool CheckIfUserLoggedIn()
        {
            bool loggedIn = authServices.CheckIfUserLoggedIn();
            LoginSignupGrid.IsVisible = !loggedIn;
            Searcher.IsVisible = loggedIn;
            return loggedIn;
        }

        async Task HidePlayerButtons()
        {
            // The status is read once, before the two-second wait. FadeTo is not awaited, so the
            // four buttons fade together over one second and the method returns once the fades
            // have started.
            if (videoPlayer.Status == FormsVideoLibrary.VideoStatus.Playing)
            {
                await Task.Delay(2000);
                videoPlayButton.FadeTo(0, 1000);
                videoPlayButton2.FadeTo(0, 1000);
                videoControlButton.FadeTo(0, 1000);
                videoFullscreenButton.FadeTo(0, 1000);
            }
        }

        /// <summary>
        /// The Pilipinas HD and Island Living rows, from the "VODCache" list when it is at most two
        /// hours old, otherwise fetched and cached again.
        /// </summary>
        public async Task GetVODVideoList()
        {
            try
            {
                string content = null;
                // The cached Timestamp is written with DateTime.Now.ToString() and read back with
                // DateTime.Parse, both using the current culture. For example, a cache written at
                // 10:00 is reused at 11:59 (1.98 hours) but refetched at 12:01 (2.02 hours).
                if (Application.Current.Properties.ContainsKey("VODCache"))
                {
                    var cache = JsonConvert.DeserializeObject<ViewLiveTv.CacheObject>(Application.Current.Properties["VODCache"].ToString());
                    if ((DateTime.Now - DateTime.Parse(cache.Timestamp)).TotalHours <= 2)
                    {
                        content = cache.Content;
                    }
                }
                if (content == null)
                {
                    var response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-content-list?permalink=movie"));
                    if (!response.IsSuccessStatusCode)
                    {
                        // On a failed response the method returns early, so both rows and the
                        // cache keep whatever they held before.
                        return;
                    }
                    content = await response.Content.ReadAsStringAsync();
                    // Properties.Add throws when the key already exists, so the old entry is
                    // removed first. Remove on a missing key simply returns false.
                    Application.Current.Properties.Remove("VODCache");
                    Application.Current.Properties.Add("VODCache", JsonConvert.SerializeObject(new ViewLiveTv.CacheObject { Content = content, Timestamp = DateTime.Now.ToString() }));
                }

                // Clearing first keeps repeated calls from piling up duplicate tiles.
                vodContentCollection.Clear();
                foreach (var item in JObject.Parse(content)["data"])
                {
                    // An item is skipped when its first genre is exactly "Content-partner". An
                    // item with an empty genre array throws here, and the catch ends the method
                    // with the rows unchanged.
                    if (item["genre"][0].ToString() != "Content-partner")
                    {
                        vodContentCollection.Add(new NewVideoOnDemandObject()
                        {
                            ImageUrl = item["allposters"]["thumb"].ToString(),
                            Permalink = item["permalink"].ToString(),
                            VideoTitle = item["name"].ToString(),
                            BorderColor = Color.Transparent,
                            IsPpv = item["is_ppv"].ToString() != "0",
                            MuviID = item["movie_id"].ToString(),
                            Genre = item["genre"][0].ToString(),
                            VODGATrackingID = string.IsNullOrEmpty(item["story"]["ga"].ToString()) ? "" : item["story"]["ga"].ToString()
                        });
                    }
                }

                // Genre holds only the item's first genre, so an item reaches a row only when that
                // first genre contains the row's tag. Both rows get new collections, which then
                // become the list sources.
                vodPilipinasHDObjects = new ObservableCollection<NewVideoOnDemandObject>(vodContentCollection.Where(VOD => VOD.Genre.Contains("Cp-pilipinas-hd")));
                vodIslandLivingObjects = new ObservableCollection<NewVideoOnDemandObject>(vodContentCollection.Where(VOD => VOD.Genre.Contains("Cp-island-living")));
                vodPilipinasHDObjects.Shuffle();
                vodIslandLivingObjects.Shuffle();
                VODPilipinasHDRow.ItemsSource = vodPilipinasHDObjects;
                VODIslandLivingRow.ItemsSource = vodIslandLivingObjects;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>The share / watch now popup of a VOD tile: its rows, and what their taps do.</summary>
        private void GeneratePopupLayout()
        {
            // The header, footer and close button are hidden, and the 200 by 150 box is
            // transparent, so only the rows from openSocializingTools show.
            popupLayout.PopupView.ShowCloseButton = false;
            popupLayout.PopupView.ShowHeader = false;
            popupLayout.PopupView.ShowFooter = false;
            popupLayout.PopupView.HeightRequest = 150;
            popupLayout.PopupView.WidthRequest = 200;
            popupLayout.PopupView.BackgroundColor = Color.Transparent;
            popupLayout.PopupView.ContentTemplate = new DataTemplate(openSocializingTools);
            tapGestureRecognizer.Tapped += OnShare_Tapped;
            watchNowPopup_Tapped.Tapped += PlayTrailerBtn_Tapped;
        }

        private void ContentPartnersVideoShare_Tapped(object sender, EventArgs e)
        {
            // The sender is the tile's image. Its first gesture recognizer carries the tile's
            // NewVideoOnDemandObject as CommandParameter, and any other setup makes these casts
            // throw.
            var tapped = (NewVideoOnDemandObject)((TapGestureRecognizer)((Image)sender).GestureRecognizers[0]).CommandParameter;

            PopupPermalink = tapped.Permalink;
            PopupVideoTitle = tapped.VideoTitle;
            ImageUrl = tapped.ImageUrl;
            CPPermalink = tapped.Genre;
            // CPPermalink holds the tile's genre. For example, "Cp-pilipinas-hd" gives
            // ContentPartner "pilipinas-hd" and ContentPartnerName "PILIPINAS HD".
            ContentPartner = CPPermalink.Replace("Cp-", "");
            ContentPartnerName = ContentPartner.Replace("-", " ").ToUpper();
            ThisIsPpv = tapped.IsPpv;
            ThisIsMuviID = tapped.MuviID;
            popupLayout.Show();
        }

        private async Task<bool> checkIfContentIsBought(string email, string muviID)
        {
            // Only the status code is used, and any success status counts as bought; the response
            // body is not read.
            var response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/check/alacarte?email=" + email + "&muviID=" + muviID));
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// The method is async void, so callers cannot await it. The prompt becomes visible before
        /// the request, so if the request fails or throws, the loader stays and btnPremium stays
        /// hidden.
        /// </summary>
        public async void openPremPrompt(string email, string name, string subsName, string muviID, string muviName)
        {
            try
            {
                premiumPrompt.IsVisible = true;
                var response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/get/subscription-details"));
                if (response.IsSuccessStatusCode)
                {
                    var price = "";
                    foreach (var plan in JsonConvert.DeserializeObject<JContainer>(await response.Content.ReadAsStringAsync()))
                    {
                        if (plan["name"].ToString() == "Alacarte")
                        {
                            price = plan["price"].ToString();
                        }
                    }
                    btnPremium.Text = "BUY NOW! PHP " + Math.Floor(Convert.ToDouble(price));

                    // The list is kept to a single entry, which btnPremium_Clicked reads at index
                    // 0. That button becomes visible only after this entry is added.
                    alacarte.Clear();
                    alacarte.Add(new AlacarteDataStruct { Email = email, Name = name, SubsName = subsName, MuviID = muviID, MuviName = muviName });

                    premPromptLoader.IsVisible = false;
                    premPromptLoader.IsRunning = false;
                    btnPremium.IsVisible = true;
                }
            }
            catch (Exception)
            {
            }
        }

        public async void btnPremium_Clicked(object sender, EventArgs e)
        {
            premiumPrompt.IsVisible = false;
            // The five values become consecutive path segments, in this order, of the payment page
            // address.
            var dataToPay = "https://www.streaming.example/alacarte-payment/" + alacarte[0].Email + "/" + alacarte[0].Name + "/" + alacarte[0].SubsName + "/" + alacarte[0].MuviID + "/" + alacarte[0].MuviName;
            await Application.Current.MainPage.Navigation.PushAsync(new PaymentWebView(dataToPay));
        }

        /// <summary>Closes the premium prompt and the end-of-trailer prompt.</summary>
        void OnTapClose(object sender, EventArgs args)
        {
            // Besides hiding both prompts, this also stops the busy indicator and re-enables the
            // page content.
            premiumPrompt.IsVisible = false;
            fullVideoView.IsVisible = false;
            IsBusy.IsVisible = false;
            IsBusy.IsRunning = false;
            Content.IsEnabled = true;
        }

        /// <summary>
        /// The end-of-trailer prompt's full video button: the redirection is saved under "Full Video"
        /// as the phone trailer page saves it, and the tablet home takes it up when it shows again
        /// (after the login for a guest).
        /// </summary>
        async void btnOk_Clicked(object sender, EventArgs e)
        {
            // The prompts close first, even when there is no full video to redirect to.
            OnTapClose(sender, e);
            if (!hasFullVideo())
            {
                return;
            }
            // With FullVideoPermalink "pilipinas-hd/some-title", Permalink is "pilipinas-hd",
            // PermalinkCP is "cp-pilipinas-hd" and RedirectTitle is "some-title". Without a slash,
            // all three come from the whole string.
            string[] linkNames = FullVideoPermalink.Split('/');
            // SaveDateTime uses a fixed format, so reading it back does not depend on the device
            // culture.
            beam.saveData(beam.FULLVID(), 0000, JsonConvert.SerializeObject(new TrailersContentPage.RedirectionStructure
            {
                PermalinkCP = "cp-" + linkNames[0],
                Permalink = linkNames[0],
                RedirectTitle = linkNames[linkNames.Length - 1],
                TrailerTitle = TrailerVideoName,
                SaveDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
            }));
            // A logged-in user goes straight back to the root page. A guest is sent to the login
            // page with toLoggedInPage set, so the redirection can be taken up after login.
            if (authServices.CheckIfUserLoggedIn())
            {
                await Navigation.PopToRootAsync();
            }
            else
            {
                toLoggedInPage = true;
                await Navigation.PushAsync(new Tablet.LogInSignUp(0));
            }
        }
    }
}
