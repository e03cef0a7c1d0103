/*
 * Builds a video detail page from values handed to its constructor and shows them in named XAML
 * controls. The constructor copies headline, text, price and similar strings into public
 * properties and starts an async database read that fills AppId later, without waiting for it. A
 * buy button either opens the in-app wallet or hands the stored link to the platform.
 * CreateVideoItemTemplate builds list cells whose share icon feeds
 * ContentPartnersVideoShare_Tapped, and leaving the page hides the media view.
 */
using FormsControls.Base;
using MileTro.Dependencies;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using MileTro.ViewModels;
using MileTro.Models;
using System.ComponentModel;
using Plugin.MtAdmob;
using System.Runtime.CompilerServices;
using MileTro.Utils;
using MileTro.AppData;
using MileTro.Services;
using MarcTron.Plugin;
using Xamarin.Essentials;
using MileTro.Views.Subscribe;
using Plugin.InAppBilling;
using FFImageLoading.Forms;

namespace MileTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VODVideoPage : ContentPage, INotifyPropertyChanged , IAnimationPage
    {
        List<Container> container;
        const int containerPerPage = 10;
        int page = 1;
        bool isLoading = false;
        bool isDiscoration = false;
        bool item_count = true;
        public string TVGuideURLs { get; set; }
        public string OtherGuideTitle { get; set; }
        public string TVGuideUrls { get; set; }

        /// <summary>
        /// Set once from the constructor's _url argument; OnPpvBuyClicked reads it, treating the
        /// exact value "OpenWallet" as a signal rather than a link.
        /// </summary>
        private string url;


        /// <summary>
        /// The wallet push is not awaited, so the handler returns before navigation finishes. Any
        /// other url value goes through the Uri constructor, which throws on null, relative or
        /// malformed text; that exception is only written to debug output and nothing is opened.
        /// </summary>
        void OnPpvBuyClicked(object sender, EventArgs args)
        {
            if (url == "OpenWallet")
            {
                Navigation.PushAsync(new WalletPage());
            }
            else
            {
                try
                {
                    var uri = new Uri(url);
                    Device.OpenUri(uri);

                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex);
                }
            }
        }

        public string YoutubeId { get; set; }
        public string HeadlineText { get; set; }
        public string Text { get; set; }
        public string ReferenceSite { get; set; }
        public string UrlHtmlTag { get; set; }
        public string Ptregularprice { get; set; }
        public string Ptproductgroup { get; set; }
        public string IsLive { get; set; }
        public string IsVideo { get; set; }
        public string Name { get; set; }


        private bool _isPlaying;
        /// <summary>
        /// The setter raises PropertyChanged with the caller's member name, so bindings on
        /// IsPlaying refresh on every assignment, even when the value is unchanged.
        /// </summary>
        public bool IsPlaying
        {
            get => _isPlaying;
            set
            {
                _isPlaying = value;
                OnPropertyChanged();
            }
        }
         
        string CategoryID;
    
        /// <summary>
        /// Stays null until SelectData's query completes, so code that runs right after
        /// construction may still see null.
        /// </summary>
        string AppId;
        /// <summary>
        /// InitializeComponent has to run before any named control such as vodTitle is touched.
        /// SelectData is async void, so the constructor returns while the token query is still
        /// pending.
        /// </summary>
        public VODVideoPage(string data, string media_url, string media_id, string title, string describe, string _url, bool _isPlaying, string Youtube_ID, string headlinetext, string text, string referencesite, string urlHtmlTag, string ptregularprice, string ptproductgroup, string isLive, string isVideo, string name)
        {
            item_count = true;

            InitializeComponent();

            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            CategoryID = data;
            // Fire-and-forget: errors inside SelectData are logged there and never reach the
            // constructor.
            SelectData();
            TVGuideURLs = media_url;
            url = _url;
            YoutubeId = Youtube_ID;
            HeadlineText = headlinetext;
            Text = text;
            ReferenceSite = referencesite;
            UrlHtmlTag = urlHtmlTag;
            Ptregularprice = ptregularprice;
            Ptproductgroup = ptproductgroup;
            IsLive = isLive;
            IsVideo = isVideo;
            Name = name;
            IsPlaying = true;
            // Only null skips the labels; an empty price string still copies Name and Text into
            // them.
            if (ptregularprice != null)
            {
                vodTitle.Text = Name;
                vod_Desciption.Text = Text;
            }
        }

        /// <summary>
        /// Takes Continuetoken from the first returned row. An empty result makes results[0] throw,
        /// and the catch logs it and leaves AppId unchanged.
        /// </summary>
        async void SelectData()
        {
            try
            {
                var results = await App.Database.QueryAppToken();
                AppId = results[0].Continuetoken;
            }
            catch (Exception ex)
            {
                // The timestamp is whole seconds since the Unix epoch, truncated by the Int32
                // cast; a UtcNow 90.7 seconds after 1970-01-01 logs as 90.
                new LogData().AppendToLogFileAsync(ex.StackTrace, GlobalData.LoginId, (Int32)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds, ex, nameof(SelectData));

            }
        }


        async void ContentPartnersVideoShare_Tapped(object sender, EventArgs e)
        {

            try
            {
                // The gesture's parameter is bound to "." (the cell's whole binding context), so
                // this cast gives a value only when that context is itself a string; any other
                // object yields null and the method returns.
                var id = ((TappedEventArgs)e).Parameter as string;

                if (string.IsNullOrEmpty(id))
                {
                    return;
                }

                // Opens the platform share sheet with the string as its link.
                await Share.RequestAsync(new ShareTextRequest
                {
                    Uri = id,
                    Title = "Share Web Link"
                });
            }
            catch (Exception ex)
            {
                new LogData().AppendToLogFileAsync(ex.StackTrace, Utils.GlobalData.LoginId, (Int32)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds, ex, nameof(ContentPartnersVideoShare_Tapped));

            }
        }

        /// <summary>
        /// Each cell is a two-column grid: a star-height row 0 and a fixed 40-unit row 1. The
        /// thumbnail fills row 0 across both columns, and the premium badge (left) and share icon
        /// (right) sit over its top edge. The title lies on a dark strip in row 1. Bindings expect
        /// ImageUrl, IsPpv and VideoTitle on the item.
        /// </summary>
        DataTemplate CreateVideoItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Padding = new Thickness(1),
                    RowSpacing = 0
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var titleBackground = new BoxView
                {
                    BackgroundColor = Color.FromHex("#3E3E3E")
                };
                Grid.SetRow(titleBackground, 1);
                Grid.SetRowSpan(titleBackground, 1);
                Grid.SetColumnSpan(titleBackground, 2);
                // Children added later draw on top in a Grid, so this strip goes in before the
                // title label that shares its cell.
                grid.Children.Add(titleBackground);

                var thumbnail = new CachedImage
                {
                    Aspect = Aspect.Fill,
                    FadeAnimationEnabled = false,
                    FadeAnimationForCachedImages = false,
                    HeightRequest = 200,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                thumbnail.SetBinding(CachedImage.SourceProperty, "ImageUrl");
                Grid.SetRow(thumbnail, 0);
                Grid.SetColumnSpan(thumbnail, 2);
                grid.Children.Add(thumbnail);

                var premiumLabel = new Label
                {
                    Margin = new Thickness(0, 10, 0, 0),
                    BackgroundColor = Color.Yellow,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Text = "PREMIUM",
                    TextColor = Color.Red,
                    VerticalOptions = LayoutOptions.Start,
                    FontSize = Device.Idiom == TargetIdiom.Tablet ? 20d : 12d
                };
                premiumLabel.SetDynamicResource(Label.FontFamilyProperty, "NormalFont");
                // The badge shows only for items whose IsPpv binds to true.
                premiumLabel.SetBinding(VisualElement.IsVisibleProperty, "IsPpv");
                Grid.SetRow(premiumLabel, 0);
                Grid.SetColumn(premiumLabel, 0);
                grid.Children.Add(premiumLabel);

                var shareImage = new Image
                {
                    Margin = new Thickness(0, 10, 0, 0),
                    ClassId = "popup",
                    HeightRequest = 25,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Source = "more.png",
                    VerticalOptions = LayoutOptions.Start
                };
                var shareTap = new TapGestureRecognizer();
                // Binds the parameter to the item itself, which the Tapped handler receives
                // through TappedEventArgs.Parameter.
                shareTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                shareTap.Tapped += ContentPartnersVideoShare_Tapped;
                shareImage.GestureRecognizers.Add(shareTap);
                Grid.SetRow(shareImage, 0);
                Grid.SetColumn(shareImage, 1);
                grid.Children.Add(shareImage);

                var titleLabel = new Label
                {
                    Margin = new Thickness(3, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.White,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = Device.Idiom == TargetIdiom.Tablet ? 20d : 12d
                };
                titleLabel.SetDynamicResource(Label.FontFamilyProperty, "NormalFont");
                titleLabel.SetBinding(Label.TextProperty, "VideoTitle");
                Grid.SetRow(titleLabel, 1);
                Grid.SetColumnSpan(titleLabel, 2);
                grid.Children.Add(titleLabel);

                var frame = new Frame
                {
                    Margin = new Thickness(0),
                    BackgroundColor = Color.FromHex("#212121"),
                    CornerRadius = 0,
                    BorderColor = Color.FromHex("#FF4040"),
                    Padding = new Thickness(0),
                    Content = grid
                };

                return new ViewCell { View = frame };
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Hides the media view whenever the page leaves the screen; nothing in this code shows
            // it again on return.
            vod_media.IsVisible = false;
        }


        /// <summary>
        /// Both animation hooks satisfy IAnimationPage and run no animation of their own.
        /// </summary>
        public void AppearingAnimation(VisualElement visualElement)
        {

        }

        public void DisappearingAnimation(VisualElement visualElement)
        {

        }



    }
}
