/*
 * Builds the list cell templates for live channels and content partners, sets up the page's
 * platform chrome, and handles the back, close-video and channel-tap events. Both templates place
 * an image and an overlaid play icon in a flexible top row and a bound title in a fixed 35-unit
 * bottom row, all made by shared helper methods. Every tap handler stops CrossMediaManager
 * playback before it changes state. On Android a tapped channel goes to the PlayTrailerViewModel,
 * while on iOS its URL is played directly. Exceptions in the handlers are logged through
 * Utils.Logger and not rethrown.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MileTro.Models.Custom;
using MileTro.ViewModels;
using FFImageLoading.Forms;
using FormsControls.Base;
using MediaManager;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.TabletView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlayTrailersTabletView : ContentPage, IAnimationPage
    {
        #region Page Transition

        /// <summary>
        /// get or set view page vitual animation view type
        /// Slide type not included in this package
        /// </summary>
        public PageVitualAnimationView VitualAnimationViewType { set; get; } = PageVitualAnimationView.Expand;

        /// <summary>
        /// view type initial based on mode
        /// visibile or invisible when first time rendered
        /// </summary>
        public bool DefineMeasuringMode { set; get; } = false;

        #region verical page transition property

        /// <summary>
        /// get or set verical animation conatiner
        /// </summary>
        public View VerticalAnimationConatiner { set; get; } = null;

        /// <summary>
        /// get or set verical animation conatiner
        /// </summary>
        public View VerticalAnimationOverlayer { set; get; } = null;

        #endregion


        #region horizontal page transition property

        /// <summary>
        /// get or set horizontal animation conatiner
        /// </summary>
        public View HorizontalAnimationConatiner { set; get; } = null;

        /// <summary>
        /// get or set horizontal animation conatiner
        /// </summary>
        public View HorizontalAnimationOverlayer { set; get; } = null;


        #endregion

        #endregion

        #region Item templates

        /// <summary>
        /// Cell showing a live channel image with a play icon and the channel name.
        /// </summary>
        private DataTemplate LiveChannelItemTemplate => new DataTemplate(() =>
        {
            // The 1-unit padding leaves a thin gap around each live channel cell, which the
            // content partner cell does not have.
            var grid = new Grid
            {
                Padding = new Thickness(1),
                RowSpacing = 0
            };
            // Row 0 takes all the height left over after the fixed 35-unit title row in row 1.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });

            var image = CreateChannelImage();
            // CreateChannelImage sets no HeightRequest, so only live channel cells ask for 300
            // units of image height.
            image.HeightRequest = 300;
            grid.Children.Add(image);
            // Live channel cells get a 50-unit icon with a 7-unit right margin, and content
            // partner cells get a 100-unit icon inset 10 units from the right and bottom.
            grid.Children.Add(CreatePlayIcon(new Thickness(0, 0, 7, 0), 50));
            grid.Children.Add(CreateTitleLabel("LiveChannelName"));

            return new ViewCell { View = grid };
        });

        /// <summary>
        /// Cell showing a content partner image with a play icon and the partner name.
        /// </summary>
        private DataTemplate ContentPartnerItemTemplate => new DataTemplate(() =>
        {
            var grid = new Grid
            {
                RowSpacing = 0
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });

            // With no HeightRequest, the image height here comes only from the layout and the
            // list's row sizing.
            grid.Children.Add(CreateChannelImage());
            grid.Children.Add(CreatePlayIcon(new Thickness(0, 0, 10, 10), 100));
            grid.Children.Add(CreateTitleLabel("ContentPartnerName"));

            return new ViewCell { View = grid };
        });

        /// <summary>
        /// Creates a CachedImage bound to the cell's ImageUrl, downsampled to the view size with a
        /// height of 300, and starts loading after a 50 ms delay.
        /// </summary>
        private static CachedImage CreateChannelImage()
        {
            var image = new CachedImage
            {
                Aspect = Aspect.Fill,
                DownsampleHeight = 300,
                DownsampleToViewSize = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                LoadingDelay = 50,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            image.SetBinding(CachedImage.SourceProperty, "ImageUrl");
            // The image and the play icon share row 0, and the icon is added after the image, so
            // it draws on top.
            Grid.SetRow(image, 0);
            return image;
        }

        /// <summary>
        /// End alignment on both axes pins the icon to the bottom-right corner of the image row,
        /// and the margin sets its inset from that corner.
        /// </summary>
        private static Image CreatePlayIcon(Thickness margin, double size)
        {
            var icon = new Image
            {
                Margin = margin,
                Aspect = Aspect.AspectFit,
                HeightRequest = size,
                HorizontalOptions = LayoutOptions.End,
                Source = "play",
                VerticalOptions = LayoutOptions.End,
                WidthRequest = size
            };
            Grid.SetRow(icon, 0);
            return icon;
        }

        /// <summary>
        /// The label fills row 1 and binds its text to textPath on the cell's binding context.
        /// OnIdiom picks a font size of 16 on phones and 18 on tablets.
        /// </summary>
        private Label CreateTitleLabel(string textPath)
        {
            var label = new Label
            {
                BackgroundColor = new Color(0.2, 0.2, 0.2, 1),
                FontAttributes = FontAttributes.Bold,
                FontFamily = FindBoldFont(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = new OnIdiom<double> { Phone = 16, Tablet = 18 }
            };
            label.SetBinding(Label.TextProperty, textPath);
            Grid.SetRow(label, 1);
            return label;
        }

        /// <summary>
        /// Looks in the page's resources first and then in the application's resources. A missing
        /// key or a value that is not a string yields null, which leaves the default font family.
        /// </summary>
        private string FindBoldFont()
        {
            object value;
            if (Resources != null && Resources.TryGetValue("BoldFont", out value))
                return value as string;
            if (Application.Current != null && Application.Current.Resources != null
                && Application.Current.Resources.TryGetValue("BoldFont", out value))
                return value as string;
            return null;
        }

        #endregion

        /// <summary>
        /// The navigation attached properties are set before InitializeComponent, and any exception
        /// they throw is swallowed so that the page is still built.
        /// </summary>
        public PlayTrailersTabletView()
        {
            try
            {
                // Android also hides the Shell tab bar and disables the flyout, while other
                // platforms only hide the navigation bar.
                if (Device.RuntimePlatform == Device.Android)
                {
                    Shell.SetTabBarIsVisible(this, false);
                    NavigationPage.SetHasNavigationBar(this, false);
                    Shell.SetFlyoutBehavior(this, FlyoutBehavior.Disabled);
                }
                else
                {
                    NavigationPage.SetHasNavigationBar(this, false);
                }
            }
            catch 
            {

            }
            // Named XAML elements such as EquilizerImg and Equilizer exist only after this call,
            // so the platform switch below must come after it.
            InitializeComponent();

            // iOS shows the animated equalizer looping without end, and other platforms show the
            // static equalizer image instead.
            if (Device.RuntimePlatform == Device.iOS)
            {
                EquilizerImg.IsVisible = false;
                Equilizer.IsVisible = true;
                Equilizer.AutoPlay = true;
                Equilizer.PlayOnlyOnce = false;
            }
            else
            {
                EquilizerImg.IsVisible = true;
                Equilizer.IsVisible = false;
               
            }
        }


        /// <summary>
        /// The modal page is popped without animation first, and then the platform video player is
        /// told to leave full screen.
        /// </summary>
        private async void BackBtn_OnClicked(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PopModalAsync(false);
                await DependencyService.Get<App.IVideoPlayer>().PlayFullScreenVideo(false);
            }
            catch (Exception exception)
            {
                Utils.Logger.Log(exception.Message, exception.Source, exception.StackTrace);
            }

        }

        private void ImageGrid_OnTapped(object sender, EventArgs e)
        {
            try
            {
                // Does nothing unless ImageGrid is still attached to a parent.
                if (ImageGrid.Parent != null)
                {
                    var play = Navigation.ModalStack;
                    if (Device.RuntimePlatform==Device.Android)
                    {
                        // On Android, playback stops and the status handler is detached first. If
                        // the Shell's current page is this view type, the modal is popped without
                        // awaiting and nothing else runs. Otherwise the flyout, navigation bar and
                        // tab bar come back and the video view is removed.
                        CrossMediaManager.Current.Stop();
                        CrossMediaManager.Current.StatusChanged -= CrossMediaManager_MediaChanged;
                        if (Shell.Current.CurrentPage is PlayTrailersTabletView)
                        {
                            Navigation.PopModalAsync(false);
                            return;
                        }
                        Shell.SetFlyoutBehavior(this, FlyoutBehavior.Flyout);
                        NavigationPage.SetHasNavigationBar(this, true);
                        Shell.SetTabBarIsVisible(this, true);
                        PlayerGrid.Children.Remove(VideoView);
                        CrossMediaManager.Current.Stop();
                        App.IsVideoContainsInPageNow = false;
                        DependencyService.Get<App.IVideoPlayer>().VideoViewFrame(false);
                    }
                    else
                    {
                        // Detaches the first modal page from its parent. An empty modal stack
                        // makes ElementAt throw, which the catch below logs.
                        play.ElementAt(0).Parent = null;
                        PlayerGrid.Children.Remove(VideoView);

                        // On this path the media manager is initialised before it is stopped, and
                        // the video view and its frame are then hidden as on Android.
                        CrossMediaManager.Current.Init();
                        CrossMediaManager.Current.Stop();
                        CrossMediaManager.Current.StatusChanged -= CrossMediaManager_MediaChanged;
                        App.IsVideoContainsInPageNow = false;
                        DependencyService.Get<App.IVideoPlayer>().VideoViewFrame(false);
                    }
               
                }
              

            }
            catch (Exception exception)
            {
                Utils.Logger.Log(exception.Message, exception.Source, exception.StackTrace);
            }
        }


        private async void ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                // A null item is ignored. An item of another type fails the cast, and the catch
                // logs the error.
                if (e.Item == null) return;
                var data = (PlayTrailerChannelList)e.Item;

                if(Device.RuntimePlatform==Device.Android)
                {

                    // Playback is stopped and the manager is re-initialised after a 200 ms pause.
                    // The channel then goes to the view model, but only if the BindingContext is a
                    // PlayTrailerViewModel.
                    CrossMediaManager.Current.Stop();
                    await Task.Delay(200);
                    CrossMediaManager.Current.Init();

                    var vitalcontent = this.BindingContext as PlayTrailerViewModel;
                    if (vitalcontent == null) return;
                    vitalcontent.GetPlayerChannelOndData(data, false);
                }
                else if(Device.RuntimePlatform==Device.iOS)
                {
                    // After a 100 ms pause iOS plays the channel's ContentURL directly, then shows
                    // the looping equalizer and both labels, with the equalizer label
                    // right-aligned in a 150-unit width.
                    CrossMediaManager.Current.Stop();
                    await Task.Delay(100);
                    CrossMediaManager.Current.Play(data.ContentURL);
                    EquilizerImg.IsVisible = false;
                    Equilizer.IsVisible = true;
                    Equilizer.AutoPlay = true;
                    Equilizer.PlayOnlyOnce = false;
                    EquilizerLbl.IsVisible = true;
                    ScheduleLbl.IsVisible = true;
                    EquilizerLbl.VerticalOptions = LayoutOptions.Center;
                    EquilizerLbl.HorizontalTextAlignment = TextAlignment.End;
                    EquilizerLbl.WidthRequest = 150;
                    EquilizerLbl.FontAttributes = FontAttributes.None;
                    EquilizerLbl.HorizontalTextAlignment = TextAlignment.End;
                }
            }
            catch (Exception exception)
            {
                Utils.Logger.Log(exception.Message, exception.Source, exception.StackTrace);
            }
        }
    }
}
