/*
 * Builds the content-partner banner and the video item cells for ViewVideoOnDemand. UpdateImage
 * shows the banner only for the configured partner, colours it purple for PPV or with the
 * partner's banner colour, and picks the banner image or the TV image from the video's thumbnail
 * fields. CreateVideoItemView lays out each video cell, bound to ImageUrl, IsPpv and VideoTitle.
 * Tapping either the cell or its "more" icon raises OnPpvSeleted. FindStaticResource supplies the
 * cell fonts, looking in the view's resources first and then the application's.
 */
using MileTro.Helpers;
using MileTro.Models;
using MileTro.ViewModels;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MileTro.PlaylistModels;

namespace MileTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewVideoOnDemand : ContentView, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised by both tap handlers with this view as sender and null arguments, so subscribers
        /// are not told which item or which tap fired it.
        /// </summary>
        public event EventHandler OnPpvSeleted;
        private int printcount = 0;
        /// <summary>
        /// Binds the view to itself until OnParentSet replaces the context with the parent's.
        /// </summary>
        public ViewVideoOnDemand()
        {
            InitializeComponent();
            BindingContext = this;
        }
        /// <summary>
        /// Expects viewmodel.SelectedPartner and its Partner to be non-null. A partner whose Id
        /// differs from Settings.PartnerId only hides the banner.
        /// </summary>
        public void UpdateImage(MainViewModel viewmodel)
        {
            if (viewmodel.SelectedPartner.Partner.Id == Settings.PartnerId)
            {
                ParentGrid.IsVisible = true;
                printcount += 1;
                // Visibility changes at once on the calling thread; the colours and images are
                // applied later on the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    VideoData videoData = viewmodel.SelectedPartner.VideoData;
                    if (viewmodel.SelectedPartner.VideoData != null)
                    {
                        if (viewmodel.SelectedPartner.PpvStatus)
                        {
                            IconLabel.IsVisible = true;
                            // PPV status overrides the partner's own banner colour.
                            ParentGrid.BackgroundColor = Color.Purple.WithAlpha(0.8);
                        }
                        else
                        {
                            IconLabel.IsVisible = false;
                            if (viewmodel.SelectedPartner.Partner.Banner != null && viewmodel.SelectedPartner.Partner.Banner != "")
                            {
                                // Banner must be a hex colour that Color.FromHex accepts, such as
                                // "#3366CC". It is drawn at 80% opacity.
                                ParentGrid.BackgroundColor = Color.FromHex(viewmodel.SelectedPartner.Partner.Banner)
                                .WithAlpha(0.8);
                            }
                            else
                            {
                                ParentGrid.BackgroundColor = Color.Purple.WithAlpha(0.8);
                            }
                        }
                        // DefaultThumbnailImage takes precedence over Thumbnail_file_name. When
                        // both are empty, the image views keep their previous state.
                        if (!string.IsNullOrEmpty(videoData.DefaultThumbnailImage))
                        {
                            imageView.IsVisible = true;
                            // The text is set to "PPV" in this branch, while whether it shows was
                            // decided above from PpvStatus.
                            IconLabel.Text = "PPV";
                            tvImageView.IsVisible = false;
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                // The banner URL is Settings.VideoBannerURL with the thumbnail
                                // name appended directly, so the base must already end with any
                                // separator it needs.
                                imageView.Source = string.Format("{0}{1}", Settings.VideoBannerURL, videoData.DefaultThumbnailImage);
                            });
                        }
                        else if (!string.IsNullOrEmpty(videoData.Thumbnail_file_name))
                        {
                            imageView.IsVisible = false;
                            IconLabel.Text = "";
                            tvImageView.IsVisible = true;
                        }
                    }
                });
            }
            else
            {
                ParentGrid.IsVisible = false;
            }
        }

        private DataTemplate CreateVideoItemTemplate()
        {
            // The template calls CreateVideoItemView once per realised item, so each cell gets its
            // own views and tap handlers.
            return new DataTemplate(CreateVideoItemView);
        }

        private object CreateVideoItemView()
        {
            // Two rows, the image filling the top and a 40-unit title bar below. Two equal columns
            // place the PREMIUM badge on the left and the more icon on the right.
            var itemGrid = new Grid
            {
                Padding = new Thickness(1),
                RowSpacing = 0
            };

            var itemTap = new TapGestureRecognizer { ClassId = "1" };
            itemTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            itemTap.Tapped += GridContent_Tapped;
            itemGrid.GestureRecognizers.Add(itemTap);

            itemGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            itemGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // Added before the title so it draws beneath it in the title row.
            var titleBackground = new BoxView
            {
                BackgroundColor = Color.FromRgb(62, 62, 62)
            };
            Grid.SetRow(titleBackground, 1);
            Grid.SetRowSpan(titleBackground, 1);
            Grid.SetColumnSpan(titleBackground, 2);
            itemGrid.Children.Add(titleBackground);

            var thumbnail = new CachedImage
            {
                Aspect = Aspect.Fill,
                DownsampleHeight = 200,
                DownsampleToViewSize = true,
                FadeAnimationForCachedImages = false,
                HeightRequest = 200,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            thumbnail.SetBinding(CachedImage.SourceProperty, "ImageUrl");
            Grid.SetRow(thumbnail, 0);
            Grid.SetColumnSpan(thumbnail, 2);
            itemGrid.Children.Add(thumbnail);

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
            // The badge shows only when the bound item's IsPpv is true.
            premiumLabel.SetBinding(VisualElement.IsVisibleProperty, "IsPpv");
            Grid.SetRow(premiumLabel, 0);
            Grid.SetColumn(premiumLabel, 0);
            itemGrid.Children.Add(premiumLabel);

            var moreImage = new Image
            {
                Margin = new Thickness(0, 10, 0, 0),
                ClassId = "popup",
                HeightRequest = 25,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = "more.png",
                VerticalOptions = LayoutOptions.Start
            };
            var moreTap = new TapGestureRecognizer();
            moreTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            moreTap.Tapped += ContentPartnersVideoShare_Tapped;
            moreImage.GestureRecognizers.Add(moreTap);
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
            titleLabel.SetBinding(Label.TextProperty, "VideoTitle");
            Grid.SetRow(titleLabel, 1);
            Grid.SetColumnSpan(titleLabel, 2);
            itemGrid.Children.Add(titleLabel);

            return itemGrid;
        }

        /// <summary>
        /// Returns null when neither dictionary has the key. Callers cast with "as string", so a
        /// missing font key leaves the default font.
        /// </summary>
        private object FindStaticResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            if (Application.Current != null && Application.Current.Resources != null
                && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }

        private void SwitchLiveYt_Toggled(object sender, ToggledEventArgs e)
        {
        }

        private void GridContent_Tapped(object sender, EventArgs e)
        {
            if (OnPpvSeleted != null) OnPpvSeleted(this, null);
        }
        /// <summary>
        /// Raises the same event as a tap on the cell, so the two taps look alike to subscribers.
        /// </summary>
        private void ContentPartnersVideoShare_Tapped(object sender, EventArgs e)
        {
            if (OnPpvSeleted != null) OnPpvSeleted(this, null);
        }
    }

}
