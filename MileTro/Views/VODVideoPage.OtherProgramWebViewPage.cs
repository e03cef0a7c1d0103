/*
 * Loads one video into a web view and lists videos with share options. The constructor sets label
 * text and starts LoadVideoUrlInWebView, which checks connectivity, logs in, then fetches a video
 * list in one of two ways depending on the subscription flag. The matching video becomes the
 * page's BindingContext and supplies the web view's URL. CreateVideoItemTemplate builds list cells
 * whose "more" icon passes its bound item to ContentPartnersVideoShare_Tapped, which offers copy
 * and share actions.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using FFImageLoading.Forms;
using Plugin.Connectivity;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VODVideoPage :  ContentPage, FormsControls.Base.IAnimationPage
    {
        /// <summary>
        /// Created in the constructor before loading starts; it performs both the login and the
        /// video list requests.
        /// </summary>
        APIService service;
        /// <summary>
        /// Holds the id passed to the constructor; it is the id matched against each fetched
        /// video's Id.
        /// </summary>
        public int VideoId { get; set; }
        public VODVideoPage(int id)
        {
            InitializeComponent();
            service = new APIService();
            // LoadVideoUrlInWebView is async void, so its failures never reach this catch; it
            // reports them itself with an alert.
            try
            {
                // Caption text comes from the shared ServiceRepository strings and is set before
                // any video data is bound.
                LanguageLable_Nm.Text = Utillity.ServiceRepository.lblLanguage;
                StreamingLbl_Nm.Text = Utillity.ServiceRepository.lblHTVideoStreaming;
                DescriptionLbl_Nm.Text = Utillity.ServiceRepository.lblDescription;
                VideoId = id;
                LoadVideoUrlInWebView(VideoId);
            }
            catch(Exception ex)
            {

            }
        }

        private async void LoadVideoUrlInWebView(int id)
        {
            try
            {
                // Offline, nothing is fetched and only the connection alert appears, so the web
                // view keeps no source.
                if(CrossConnectivity.Current.IsConnected)
                {
                    // Login uses the agent, device id and IP from ServiceRepository; if it fails,
                    // only the login alert is shown.
                    var isLoggedIn = await service.InitializeLogin(Utillity.ServiceRepository.Agent, Utillity.ServiceRepository.deviceInfo.DeviceID, Utillity.ServiceRepository.IP);

                    if (isLoggedIn)
                    {
                        // Subscribed users are looked up by user id and access token; all others
                        // by device id alone.
                        if (Utillity.ServiceRepository.IsSubscription == true)
                        {
                            // The first request passes the wanted id, and the result is still
                            // searched for an exact Id match. If the list is empty or lacks that
                            // id, control falls through to a second request with 0 as the id.
                            var retData = await service.GetSeriesVideoListAsync(Utillity.ServiceRepository.LoggedInUser.ApplicationUserId, Utillity.ServiceRepository.LoggedInUser.AccessToken, id);
                            if (retData.Count > 0)
                            {
                                var video = retData.Where(x => x.Id == id).FirstOrDefault();
                                if (video != null)
                                {
                                    // Setting BindingContext lets the page's XAML bindings show
                                    // the chosen video's details.
                                    BindingContext = video;

                                    // The URL is assigned first and then cleared for pay-per-view
                                    // items when IsSubscription is not true. The details stay
                                    // bound, but no video loads.
                                    webView.Source = video.VideoUrl;
                                    if (video.IsPpv && Utillity.ServiceRepository.IsSubscription == false)
                                    {
                                        webView.Source = null;
                                    }
                                    // Returning here skips the fallback request below.
                                    return;
                                }


                            }

                            // Fallback: the same request with 0 in place of the id, searched again
                            // for the wanted id. For example, with id 57 missing from the first
                            // list, this list is searched for 57, and if it is still absent the
                            // method returns with no BindingContext or source set.
                            retData = await service.GetSeriesVideoListAsync(Utillity.ServiceRepository.LoggedInUser.ApplicationUserId, Utillity.ServiceRepository.LoggedInUser.AccessToken, 0);
                            if (retData.Count > 0)
                            {
                                var video = retData.Where(x => x.Id == id).FirstOrDefault();
                                if (video == null)
                                    return;
                                BindingContext = video;

                                webView.Source = video.VideoUrl;
                                if (video.IsPpv && Utillity.ServiceRepository.IsSubscription == false)
                                {
                                    webView.Source = null;
                                }

                            }

                        }
                        else
                        {
                            // Without a subscription the request takes only the device id, so the
                            // id filter below is what picks the video.
                            var retData = await service.GetSeriesVideoListAsync(Utillity.ServiceRepository.DeviceId);
                            if (retData.Count > 0)
                            {
                                var video = retData.Where(x => x.Id == id).FirstOrDefault();
                                if (video != null)
                                {
                                    BindingContext = video;

                                    webView.Source = video.VideoUrl;
                                    if (video.IsPpv && Utillity.ServiceRepository.IsSubscription == false)
                                    {
                                        webView.Source = null;
                                    }
                                    return;
                                }


                            }

                            // Repeats the device-id request and search; when nothing matches, the
                            // page is left unbound.
                            retData = await service.GetSeriesVideoListAsync(Utillity.ServiceRepository.DeviceId);
                            if (retData.Count > 0)
                            {
                                var video = retData.Where(x => x.Id == id).FirstOrDefault();
                                if (video == null)
                                    return;
                                BindingContext = video;

                                webView.Source = video.VideoUrl;
                                if (video.IsPpv && Utillity.ServiceRepository.IsSubscription == false)
                                {
                                    webView.Source = null;
                                }

                            }

                        }
                    }
                    else
                        await DisplayAlert(Utillity.ServiceRepository.lblLogin, Utillity.ServiceRepository.lblLoginAgain, Utillity.ServiceRepository.lblClose);
                }
                else
                    await DisplayAlert(Utillity.ServiceRepository.lblThere, Utillity.ServiceRepository.lblInternetConnection, Utillity.ServiceRepository.lblClose);
            }
            catch(Exception ex)
            {
                // Any failure along the way, including one in login or a request, shows the
                // exception message in an alert.
                await DisplayAlert(Utillity.ServiceRepository.lblThere, ex.Message, Utillity.ServiceRepository.lblClose);
            }
        }

        /// <summary>
        /// Tap handler for the "more" icon in each list cell; it offers copying or sharing the
        /// video's title and URL.
        /// </summary>
        private async void ContentPartnersVideoShare_Tapped(object sender, EventArgs e)
        {
            // The TappedEventArgs parameter carries the cell's item, bound as the recognizer's
            // CommandParameter. The page's own BindingContext is the fallback; if neither is a
            // VideoViewModel, nothing happens.
            var video = (e as TappedEventArgs)?.Parameter as VideoViewModel ?? BindingContext as VideoViewModel;
            if (video == null)
                return;

            var subscribeOptions = new string[]
                        {
                            Utillity.ServiceRepository.lblCopy,
                            Utillity.ServiceRepository.lblShareWeb,
                            Utillity.ServiceRepository.lblClose
                        };

            // With no cancel or destruction button, the three labels are the only choices.
            // Choosing Close or dismissing the sheet matches no case below and does nothing.
            var selectedOption = await DisplayActionSheet(Utillity.ServiceRepository.lblOptions, null, null, subscribeOptions);

            switch (selectedOption)
            {
                // The labels are runtime strings rather than constants, so each case compares them
                // with a when guard.
                case var value when value == Utillity.ServiceRepository.lblCopy:
                    // The text starts with the app name between asterisks, then three line breaks,
                    // then the title and URL lines. The share text below is built the same way.
                    await Clipboard.SetTextAsync($"{string.Concat("*", Utillity.ServiceRepository.appName, "*")}\n{ "\n"}\n Video Title: " + video.VideoTitle + "\n Video Video Url: " + video.VideoUrl + "\n");
                    break;
                case var value when value == Utillity.ServiceRepository.lblShareWeb:
                    // Opens the platform share sheet; Title is used as that sheet's heading.
                    await Share.RequestAsync(new ShareTextRequest
                    {
                        Text = $"{string.Concat("*", Utillity.ServiceRepository.appName, "*")}\n{ "\n"}\n Video Title: " + video.VideoTitle + "\n Video Video Url: " + video.VideoUrl + "\n",

                        Title = "Share " + video.VideoTitle,

                    });
                    break;
            }
        }

        /// <summary>
        /// Looks in the page's resources first, then the application's. It returns null when
        /// neither has the key, and callers' "as string" then leaves the default font.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }

        /// <summary>
        /// Each cell is a bordered frame holding a grid with two equal columns. Row 0 is a
        /// star-sized thumbnail, and row 1 is a fixed 40-unit title strip. Children added later
        /// draw above earlier ones, so the PREMIUM label and the icon overlay the thumbnail and the
        /// title sits over its background.
        /// </summary>
        private DataTemplate CreateVideoItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var itemFrame = new Frame
                {
                    Margin = new Thickness(0),
                    BackgroundColor = Color.FromHex("#212121"),
                    CornerRadius = 0,
                    BorderColor = Color.FromHex("#FF4040"),
                    Padding = new Thickness(0)
                };

                var itemGrid = new Grid
                {
                    Padding = new Thickness(1),
                    RowSpacing = 0
                };
                itemGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                // This fixed height sets the title strip; long titles wrap inside it.
                itemGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var titleBackground = new BoxView
                {
                    BackgroundColor = Color.FromHex("#3E3E3E")
                };
                Grid.SetRow(titleBackground, 1);
                Grid.SetRowSpan(titleBackground, 1);
                // Spanning both columns makes the strip cover the full cell width under the title.
                Grid.SetColumnSpan(titleBackground, 2);
                itemGrid.Children.Add(titleBackground);

                var thumbnailImage = new CachedImage
                {
                    Aspect = Aspect.Fill,
                    HeightRequest = 200,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // Bound to the item's ImageUrl property, so each cell shows its own thumbnail.
                thumbnailImage.SetBinding(CachedImage.SourceProperty, "ImageUrl");
                Grid.SetRow(thumbnailImage, 0);
                Grid.SetColumnSpan(thumbnailImage, 2);
                itemGrid.Children.Add(thumbnailImage);

                var premiumLabel = new Label
                {
                    Margin = new Thickness(0, 10, 0, 0),
                    BackgroundColor = Color.Yellow,
                    FontAttributes = FontAttributes.Bold,
                    FontFamily = FindStaticResource("NormalFont") as string,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Text = "PREMIUM",
                    TextColor = Color.Red,
                    VerticalOptions = LayoutOptions.Start,
                    FontSize = new OnIdiom<double> { Phone = 12, Tablet = 20 }
                };
                // The PREMIUM badge is shown only for items whose IsPpv is true.
                premiumLabel.SetBinding(IsVisibleProperty, "IsPpv");
                Grid.SetRow(premiumLabel, 0);
                Grid.SetColumn(premiumLabel, 0);
                itemGrid.Children.Add(premiumLabel);

                // Column 1 with EndAndExpand pins this icon to the top right, opposite the badge.
                var moreImage = new Image
                {
                    Margin = new Thickness(0, 10, 0, 0),
                    ClassId = "popup",
                    HeightRequest = 25,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Source = "more.png",
                    VerticalOptions = LayoutOptions.Start
                };
                var shareTap = new TapGestureRecognizer();
                shareTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                // Every cell's recognizer shares the one page handler, which tells cells apart
                // only by that parameter.
                shareTap.Tapped += ContentPartnersVideoShare_Tapped;
                moreImage.GestureRecognizers.Add(shareTap);
                Grid.SetRow(moreImage, 0);
                Grid.SetColumn(moreImage, 1);
                itemGrid.Children.Add(moreImage);

                var titleLabel = new Label
                {
                    Margin = new Thickness(3, 0),
                    FontFamily = FindStaticResource("NormalFont") as string,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.White,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = new OnIdiom<double> { Phone = 12, Tablet = 20 }
                };
                // The title comes from the item's VideoTitle and wraps inside the 40-unit row.
                titleLabel.SetBinding(Label.TextProperty, "VideoTitle");
                Grid.SetRow(titleLabel, 1);
                Grid.SetColumnSpan(titleLabel, 2);
                itemGrid.Children.Add(titleLabel);

                itemFrame.Content = itemGrid;
                return itemFrame;
            });
        }
    }
}
