/*
 * Builds the home page's popups and its live-TV side menu. Three static methods each make a new
 * SfPopupLayout and give it a DataTemplate built in code: a plain message, a subscribe offer that
 * sets the static toSubscription, and a star rating that marks UserData as rated. The popup chrome
 * is set transparent so only the yellow-bordered frame shows. GetLiveTvSideMenuList fills
 * liveChannels and one tappable label per channel, first from the "liveTvBannerCache" entry in
 * Application.Properties and otherwise from the server. Each label's tap passes its channel to
 * PushPushLiveTv.
 */
using MileTro.Views.Account;
using FFImageLoading.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Syncfusion.XForms.PopupLayout;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Syncfusion.SfRating.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System.Net.Http;
using System.Threading.Tasks;
using FFImageLoading;
using Xamarin.Forms.PlatformConfiguration;

namespace MileTro.Views
{
    public partial class HomeSFNavigationDrawer : ContentPage
    {
        /// <summary>
        /// A new popup is built on every call and nothing is returned, so callers cannot wait for
        /// it or close it. The method is async but awaits nothing.
        /// </summary>
        public static async void openGenericPrompt(string msg)
        {
            SfPopupLayout popupLayout = new SfPopupLayout();
            Label popupContent;
            // The template runs when the popup builds its view, and it captures msg from this
            // call.
            var template = new DataTemplate(() =>
            {
                Frame frame = new Frame() { CornerRadius = 40, BorderColor = Xamarin.Forms.Color.Yellow, BackgroundColor = Color.FromHex("#03162D") };
                StackLayout stack = new StackLayout() { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, BackgroundColor = Color.FromHex("#03162D") };
                popupContent = new Label
                {
                    TextColor = Xamarin.Forms.Color.White,
                    Text = msg,
                    FontAttributes = FontAttributes.None,
                    FontSize = 18,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                stack.Children.Add(popupContent);
                frame.Content = stack;

                return frame;
            });
            // Hiding the header and making the border, footer and accept button transparent leaves
            // only the frame visible.
            popupLayout.PopupView.ShowHeader = false;
            popupLayout.PopupView.PopupStyle.BorderColor = Xamarin.Forms.Color.Transparent;
            popupLayout.PopupView.PopupStyle.FooterBackgroundColor = Xamarin.Forms.Color.Transparent;
            popupLayout.PopupView.PopupStyle.AcceptButtonBackgroundColor = Xamarin.Forms.Color.Transparent;
            popupLayout.PopupView.PopupStyle.AcceptButtonTextColor = Xamarin.Forms.Color.Transparent;
            popupLayout.PopupView.BackgroundColor = Xamarin.Forms.Color.Transparent;
            popupLayout.PopupView.PopupStyle.CornerRadius = 40;
            popupLayout.PopupView.AnimationMode = Syncfusion.XForms.PopupLayout.AnimationMode.Zoom;
            popupLayout.PopupView.ShowCloseButton = false;
            popupLayout.PopupView.ContentTemplate = template;
            popupLayout.Show();
        }
        /// <summary>
        /// Shares its styling with openGenericPrompt but adds Subscribe and Not Now buttons. The
        /// choice is recorded in the static toSubscription.
        /// </summary>
        public static async void openSubscriptionPrompt()
        {
            SfPopupLayout popupLayout = new SfPopupLayout();
            Label popupContent;
            var template = new DataTemplate(() =>
            {
                Frame frame = new Frame();
                frame.CornerRadius = 40;
                frame.BorderColor = Xamarin.Forms.Color.Yellow;
                frame.BackgroundColor = Color.FromHex("#03162D");
                StackLayout stack = new StackLayout() { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, BackgroundColor = Color.FromHex("#03162D") };
                popupContent = new Label
                {
                    TextColor = Xamarin.Forms.Color.White,
                    Text = "Enjoy Ads Free Videos",
                    FontAttributes = FontAttributes.None,
                    FontSize = 18,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // Android takes the font file reference and iOS takes the font name. Any other
                // platform keeps the default font.
                switch (Device.RuntimePlatform)
                {
                    case Device.Android:
                        popupContent.FontFamily = "CenturyGothic.ttf#Open Sans";
                        break;

                    case Device.iOS:
                        popupContent.FontFamily = "CenturyGothic";
                        break;
                }
                // Subscribe is placed in column 0 and Not Now in column 1, both in row 0.
                var columns = new Grid { ColumnSpacing = 10, BackgroundColor = Color.FromHex("#03162D") };
                columns.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                columns.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                var not_now = new Button { Text = "Not Now", Padding = new Thickness(0, 0, 0, 0), FontSize = 12, TextColor = Xamarin.Forms.Color.White, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.FromHex("#6B6E70") };
                switch (Device.RuntimePlatform)
                {
                    case Device.Android:
                        not_now.FontFamily = "CenturyGothic.ttf#Open Sans";
                        break;

                    case Device.iOS:
                        not_now.FontFamily = "CenturyGothic";
                        break;
                }
                // Not Now clears toSubscription, then dismisses and disposes this popup.
                not_now.Clicked += (sender, args) =>
                {
                    toSubscription = false;
                    popupLayout.Dismiss();
                    popupLayout.Dispose();
                };
                var subscribe = new Xamarin.Forms.Button { Text = "Subscribe Now", Padding = new Thickness(0, 0, 0, 0), FontSize = 12, TextColor = Xamarin.Forms.Color.White, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.FromHex("#175BAD") };
                switch (Device.RuntimePlatform)
                {
                    case Device.Android:
                        subscribe.FontFamily = "CenturyGothic.ttf#Open Sans";
                        break;

                    case Device.iOS:
                        subscribe.FontFamily = "CenturyGothic";
                        break;
                }
                // Subscribe sets toSubscription and forces portrait before dismissing. It waits
                // 500 ms before pushing Subscription(false) as a modal page, and disposes the
                // popup only after that push.
                subscribe.Clicked += async (sender, args) =>
                {
                    toSubscription = true;
                    DependencyService.Get<IOrientationService>().Portrait();
                    popupLayout.Dismiss();
                    await Task.Delay(500);
                    var loadingPage = new Subscription(false);
                    await Application.Current.MainPage.Navigation.PushModalAsync(loadingPage);
                    popupLayout.Dispose();
                };

                columns.Children.Add(subscribe, 0, 0);
                columns.Children.Add(not_now, 1, 0);
                stack.Children.Add(popupContent);
                stack.Children.Add(columns);
                frame.Content = stack;

                return frame;
            });
            popupLayout.PopupView.ShowHeader = false;
            // The footer is turned on here, but its background and accept button are transparent
            // like the rest.
            popupLayout.PopupView.ShowFooter = true;
            popupLayout.PopupView.PopupStyle.BorderColor = Xamarin.Forms.Color.Transparent;
            popupLayout.PopupView.PopupStyle.FooterBackgroundColor = Xamarin.Forms.Color.Transparent;
            popupLayout.PopupView.PopupStyle.AcceptButtonBackgroundColor = Xamarin.Forms.Color.Transparent;
            popupLayout.PopupView.PopupStyle.AcceptButtonTextColor = Xamarin.Forms.Color.Transparent;
            popupLayout.PopupView.BackgroundColor = Xamarin.Forms.Color.Transparent;
            popupLayout.PopupView.PopupStyle.CornerRadius = 40;
            popupLayout.PopupView.AnimationMode = Syncfusion.XForms.PopupLayout.AnimationMode.Zoom;
            popupLayout.PopupView.ShowCloseButton = false;
            popupLayout.PopupView.ContentTemplate = template;
            popupLayout.Show();
        }
        /// <summary>
        /// Expects UserData to be stored. Its IsRated must be present, and nothing in this method
        /// catches an exception thrown before the popup is built.
        /// </summary>
        public static void OpenRating()
        {
            var jsonUserData = JsonConvert.DeserializeObject(Xamarin.Essentials.Preferences.Get("UserData", "Empty"));
            // The popup is shown only for "", the value the Apple login writes when the rating
            // check fails. A successful rating below changes it to "1", so the prompt does not
            // return.
            if (((Newtonsoft.Json.Linq.JContainer)jsonUserData)["IsRated"].ToString() == "")
            {
                SfPopupLayout popupLayout = new SfPopupLayout();
                // These controls are created outside the template so the handlers attached after
                // Show can reach them.
                Syncfusion.SfRating.XForms.SfRating rating = new Syncfusion.SfRating.XForms.SfRating();
                TapGestureRecognizer Rate_Tapped = new TapGestureRecognizer();
                Label Rate = new Label();
                Frame ButtonFrame = new Frame();
                popupLayout.PopupView.ShowCloseButton = false;
                popupLayout.PopupView.ShowHeader = false;
                popupLayout.PopupView.WidthRequest = 300;
                popupLayout.PopupView.PopupStyle.BorderColor = Xamarin.Forms.Color.Transparent;
                popupLayout.PopupView.PopupStyle.FooterBackgroundColor = Xamarin.Forms.Color.Transparent;
                popupLayout.PopupView.PopupStyle.AcceptButtonBackgroundColor = Xamarin.Forms.Color.Transparent;
                popupLayout.PopupView.PopupStyle.AcceptButtonTextColor = Xamarin.Forms.Color.Transparent;
                popupLayout.PopupView.BackgroundColor = Xamarin.Forms.Color.Transparent;
                popupLayout.VerticalOptions = LayoutOptions.FillAndExpand;
                popupLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
                popupLayout.PopupView.PopupStyle.BorderThickness = 5;
                popupLayout.PopupView.PopupStyle.CornerRadius = 25;

                // Builds the popup content: a "Rate Us!" title, the stars and a hidden Ok button.
                popupLayout.PopupView.ContentTemplate = new DataTemplate(() =>
                {
                    StackLayout stacksLayout = new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                    };

                    Label Label = new Label();


                    rating.ItemSize = 35;
                    rating.Margin = 20;
                    rating.HorizontalOptions = LayoutOptions.Center;
                    rating.VerticalOptions = LayoutOptions.Center;
                    rating.WidthRequest = 200;
                    Syncfusion.SfRating.XForms.SfRatingSettings ratingSettings = new Syncfusion.SfRating.XForms.SfRatingSettings();
                    ratingSettings.HorizontalOptions = LayoutOptions.Center;
                    ratingSettings.VerticalOptions = LayoutOptions.Center;
                    ratingSettings.RatedFill = Xamarin.Forms.Color.Yellow;
                    ratingSettings.RatedStroke = Xamarin.Forms.Color.Yellow;
                    ratingSettings.UnRatedStroke = Xamarin.Forms.Color.Yellow;
                    ratingSettings.Margin = 20;
                    rating.RatingSettings = ratingSettings;

                    Frame frame = new Frame() { CornerRadius = 25, BorderColor = Xamarin.Forms.Color.Yellow, BackgroundColor = Color.Black };


                    Label.Text = "Rate Us!";
                    Label.TextColor = Xamarin.Forms.Color.White;
                    Label.FontSize = 18;
                    Label.HorizontalTextAlignment = TextAlignment.Center;
                    Label.VerticalOptions = LayoutOptions.Start;
                    // Requires a "NormalFont" entry in the application resources; the indexer
                    // throws if it is absent.
                    Label.FontFamily = Xamarin.Forms.Application.Current.Resources["NormalFont"].ToString();
                    

                    stacksLayout.Children.Add(Label);
                    stacksLayout.Children.Add(rating);

                    var stack = new StackLayout();
                    stack.Spacing = 0;
                    
                    ButtonFrame.CornerRadius = 10;
                    ButtonFrame.Padding = new Thickness(50, 0, 50, 0);
                    ButtonFrame.Margin = new Thickness(50, 0);
                    ButtonFrame.BackgroundColor = Xamarin.Forms.Color.RoyalBlue;
                    Rate.Text = "Ok";
                    Rate.TextColor = Xamarin.Forms.Color.White;
                    Rate.FontSize = 18;
                    Rate.FontAttributes = FontAttributes.Bold;
                    Rate.HorizontalTextAlignment = TextAlignment.Center;
                    Rate.VerticalTextAlignment = TextAlignment.Center;
                    Rate.Margin = new Thickness(0, 10, 0, 10);
                    Rate.FontFamily = Xamarin.Forms.Application.Current.Resources["NormalFont"].ToString();

                    // The same tap recognizer is attached to the label and to its frame, so
                    // tapping either one runs the one Tapped handler.
                    Rate.GestureRecognizers.Add(Rate_Tapped);


                    stack.Children.Add(Rate);

                    ButtonFrame.Content = stack;
                    // Stays hidden until the user sets a rating above zero.
                    ButtonFrame.IsVisible = false;
                    ButtonFrame.GestureRecognizers.Add(Rate_Tapped);

                    stacksLayout.Children.Add(ButtonFrame);


                    frame.Content = stacksLayout;

                    return frame;
                });


                // Shown before the handlers below are attached; they take effect for any change
                // after that.
                popupLayout.Show();
                // PropertyChanged fires for any property of the control, so Value is checked every
                // time. Ok shows for values above 0 and hides again at 0.
                rating.PropertyChanged += new PropertyChangedEventHandler((s, e) =>
                {
                    if (rating.Value > 0)
                    {
                        ButtonFrame.IsVisible = true;

                    }
                    else
                    {
                        ButtonFrame.IsVisible = false;

                    }

                });
                // Sends the rating only when Value > 0 and UserData exists. Invariant culture
                // keeps the number in the form 4.5 (not 4,5) before it is escaped into the query.
                // On a non-success status the popup stays open, and any exception is swallowed.
                Rate_Tapped.Tapped += async (ss, ee) =>
                {
                    try
                    {
                    if (rating.Value > 0)
                    {
                        if (Xamarin.Essentials.Preferences.ContainsKey("UserData"))
                        {
                            
                            string cacheData = Xamarin.Essentials.Preferences.Get("UserData", "Empty");
                            JContainer JjsonUserData = (JContainer)JsonConvert.DeserializeObject(cacheData);
                            // The email is taken from the stored UserData, not from the popup.
                            var HTTPResponse = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/auth/update-user-rating?email=" + Uri.EscapeDataString(JjsonUserData["Email"].ToString()) + "&rating=" + Uri.EscapeDataString(rating.Value.ToString(System.Globalization.CultureInfo.InvariantCulture))));
                            if (HTTPResponse.IsSuccessStatusCode)
                            {
                                
                                // Every field except IsRated is copied from the stored user. A
                                // missing key throws in ToString(), apart from UniqueID, which
                                // uses ?. and may become null.
                                var userData = new Login.LoginDetails()
                                {
                                    Token = JjsonUserData["Token"].ToString(),
                                    UserId = JjsonUserData["UserId"].ToString(),
                                    Email = JjsonUserData["Email"].ToString(),
                                    Name = JjsonUserData["Name"].ToString(),
                                    ProfileImage = JjsonUserData["ProfileImage"].ToString(),
                                    IsSubscribed = JjsonUserData["IsSubscribed"].ToString(),
                                    IsRated = $"1",
                                    UniqueID = JjsonUserData["UniqueID"]?.ToString(),
                                    DateCache = JjsonUserData["DateCache"].ToString(),
                                };


                                string userDataString = JsonConvert.SerializeObject(userData);
                                // Removed and then set again: the whole UserData string is
                                // replaced.
                                Xamarin.Essentials.Preferences.Remove("UserData");
                                Xamarin.Essentials.Preferences.Set("UserData", userDataString);
                                popupLayout.Dismiss();
                            }
                        }
                    }
                    }
                    catch (Exception)
                    {
                    }
                };

            }
            // Runs whether or not the popup was shown, so the flag is cleared even for users
            // already rated.
            Xamarin.Essentials.Preferences.Remove("ShowRateUsPrompt");
        }
        /// <summary>
        /// Set to the channel count times the label height. It is a plain property, so bindings
        /// pick it up only when BindingContext is assigned again below.
        /// </summary>
        public int LiveMenuHeight { get; set; }
        public int VODMenuHeight { get; set; }

        /// <summary>
        /// Everything runs on the main thread because it changes UI children. The cached copy is
        /// tried first. If it cannot be parsed, it is removed and the list is fetched from the
        /// server instead.
        /// </summary>
        async  void GetLiveTvSideMenuList() 
        {

            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    if (Xamarin.Forms.Application.Current.Properties.ContainsKey("liveTvBannerCache"))
                    {
                        try
                        {
                            // Parses twice: the cache entry is a CacheObject, and its "Content"
                            // string is the raw response body, which is parsed again.
                            Newtonsoft.Json.Linq.JContainer jsonListLive = (Newtonsoft.Json.Linq.JContainer)JsonConvert.DeserializeObject((string)((Newtonsoft.Json.Linq.JContainer)JsonConvert.DeserializeObject(Xamarin.Forms.Application.Current.Properties["liveTvBannerCache"].ToString()))["Content"]);


                            // Both lists are cleared before refilling, so repeated calls do not
                            // duplicate channels.
                            liveTvChannelExpanderHeight.Children.Clear();
                            liveChannels.Clear();
                            foreach (var item in jsonListLive["data"])
                            {
                                // The chosenContent field is overwritten for each item. Every
                                // label keeps its own channel through CommandParameter, and after
                                // the loop the field holds the last channel.
                                chosenContent = new ViewLiveTv.LiveNowObject()
                                {

                                    ImageUrl = item["allposters"]["thumb"].ToString(),
                                    VideoUrl = item["feed_url"].ToString(),
                                    LiveChannelName = item["name"].ToString(),
                                    Permalink = item["permalink"].ToString(),
                                    Description = item["story"].ToString(),
                                    ChannelStatus = "LIVE CHANNEL",
                                    ColorStatus = "#b4b4b4"
                                };
                                liveChannels.Add(chosenContent);
                                Label label = new Label
                                {
                                    Text = $"{item["name"].ToString()}",
                                    TextColor = Xamarin.Forms.Color.White,
                                    FontFamily = (Device.RuntimePlatform == "iOS") ? "CenturyGothicBold" : (Device.RuntimePlatform == "Android") ? "CenturyGothicBold.ttf#Open Sans" : "Assets/Fonts/CenturyGothicBold.ttf#Open Sans",
                                    FontAttributes = FontAttributes.Bold,
                                    FontSize = Device.Idiom == TargetIdiom.Phone ? 16 : 25
                                };
                                var labelTappedGestureRecognizer = new TapGestureRecognizer();
                                // PushPushLiveTv reads the tapped channel back from this
                                // CommandParameter.
                                labelTappedGestureRecognizer.Tapped += PushPushLiveTv;
                                labelTappedGestureRecognizer.CommandParameter = chosenContent;
                                label.GestureRecognizers.Add(labelTappedGestureRecognizer);
                                liveTvChannelExpanderHeight.Children.Add(label);
                            }
                            // Each label's height is assumed to be 30 on phones and 40 elsewhere.
                            // For example, 12 channels on a phone give a menu height of 12 × 30 =
                            // 360.
                            var labelHeight = Device.Idiom == TargetIdiom.Phone ? 30 : 40;
                            LiveMenuHeight = jsonListLive["data"].Count() * labelHeight;
                            // Assigning BindingContext again makes bindings re-read
                            // LiveMenuHeight, which raises no change notification of its own.
                            BindingContext = this;
                            // A readable cache skips the network request entirely.
                            return;
                        }
                        catch (Exception exc)
                        {

                            // A cache entry that cannot be read is dropped, so the code below
                            // fetches and stores a fresh copy.
                            Xamarin.Forms.Application.Current.Properties.Remove("liveTvBannerCache");
                        }
                    }
                    try
                    {
                        // Reached when there is no cache entry or the entry was unreadable. Only a
                        // success status fills the menu.
                        HttpResponseMessage resultTV = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-content-list?permalink=tv"));
                        if (resultTV.IsSuccessStatusCode)
                        {
                            string provider = await resultTV.Content.ReadAsStringAsync();


                            // The timestamp is stored with the body, but the cache branch above
                            // does not check it.
                            var newcache = new ViewLiveTv.CacheObject()
                            {
                                Content = provider,
                                Timestamp = DateTime.Now.ToString()
                            };

                            string cacheString = JsonConvert.SerializeObject(newcache);
                            // Add throws on a key that already exists, so the entry is added only
                            // when absent.
                            if (!Xamarin.Forms.Application.Current.Properties.ContainsKey("liveTvBannerCache"))
                            {
                                Xamarin.Forms.Application.Current.Properties.Add("liveTvBannerCache", cacheString);
                            }

                            // The same body is parsed twice: jo supplies the items and
                            // jsonListLive the count for the height.
                            JToken jo = Newtonsoft.Json.Linq.JObject.Parse(newcache.Content);
                            Newtonsoft.Json.Linq.JContainer jsonListLive = (Newtonsoft.Json.Linq.JContainer)JsonConvert.DeserializeObject(provider);


                            liveTvChannelExpanderHeight.Children.Clear();
                            liveChannels.Clear();
                            foreach (var item in jo["data"])
                            {
                                chosenContent = new ViewLiveTv.LiveNowObject()
                                {

                                    ImageUrl = item["allposters"]["thumb"].ToString(),
                                    VideoUrl = item["feed_url"].ToString(),
                                    LiveChannelName = item["name"].ToString(),
                                    Permalink = item["permalink"].ToString(),
                                    Description = item["story"].ToString(),
                                    ChannelStatus = "LIVE CHANNEL",
                                    ColorStatus = "#b4b4b4"
                                };
                                liveChannels.Add(chosenContent);
                                Label label = new Label
                                {
                                    Text = $"{item["name"].ToString()}",
                                    TextColor = Xamarin.Forms.Color.White,
                                    FontFamily = (Device.RuntimePlatform == "iOS") ? "CenturyGothicBold" : (Device.RuntimePlatform == "Android") ? "CenturyGothicBold.ttf#Open Sans" : "Assets/Fonts/CenturyGothicBold.ttf#Open Sans",
                                    FontAttributes = FontAttributes.Bold,
                                    FontSize = Device.Idiom == TargetIdiom.Phone ? 16 : 25
                                };
                                var labelTappedGestureRecognizer = new TapGestureRecognizer();
                                labelTappedGestureRecognizer.Tapped += PushPushLiveTv;
                                labelTappedGestureRecognizer.CommandParameter = chosenContent;
                                label.GestureRecognizers.Add(labelTappedGestureRecognizer);
                                liveTvChannelExpanderHeight.Children.Add(label);
                            }
                            // Uses the same per-label height and formula as the cache branch.
                            var labelHeight = Device.Idiom == TargetIdiom.Phone ? 30 : 40;
                            LiveMenuHeight = jsonListLive["data"].Count() * labelHeight;
                            BindingContext = this;
                        }
                        return;
                    }
                    catch (Exception exc)
                    {

                        // A failure after the lists were cleared leaves whatever items were added
                        // before it. The outer catch covers only the main-thread block itself.
                        return;
                    }
                }
                catch (Exception exc)
                {

                }
            }); 
        }
    }
}
