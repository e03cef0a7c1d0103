namespace MileTro {
    
    
    public partial class App : global::Xamarin.Forms.Application {

        private sealed partial class NaviBarTemplate {
            internal object[] parentValues;
            internal App root;

            internal object LoadLiveDataTemplate() {
                global::Xamarin.Forms.OnIdiom<global::Xamarin.Forms.GridLength> naviBarRowHeight = new global::Xamarin.Forms.OnIdiom<global::Xamarin.Forms.GridLength>();
                global::Xamarin.Forms.RowDefinition naviBarRow = new global::Xamarin.Forms.RowDefinition();
                global::Xamarin.Forms.RowDefinition contentRow = new global::Xamarin.Forms.RowDefinition();
                global::Xamarin.Forms.BoxView background = new global::Xamarin.Forms.BoxView();
                global::Xamarin.Forms.TapGestureRecognizer backTap = new global::Xamarin.Forms.TapGestureRecognizer();
                global::Xamarin.Forms.Image backImage = new global::Xamarin.Forms.Image();
                global::Xamarin.Forms.BoxView titleBackground = new global::Xamarin.Forms.BoxView();
                global::Xamarin.Forms.Span brandSpan = new global::Xamarin.Forms.Span();
                global::Xamarin.Forms.Span tvSpan = new global::Xamarin.Forms.Span();
                global::Xamarin.Forms.FormattedString titleText = new global::Xamarin.Forms.FormattedString();
                global::Xamarin.Forms.OnIdiom<System.Double> titleFontSize = new global::Xamarin.Forms.OnIdiom<System.Double>();
                global::Xamarin.Forms.Label titleLabel = new global::Xamarin.Forms.Label();
                global::Xamarin.Forms.TapGestureRecognizer liveTap = new global::Xamarin.Forms.TapGestureRecognizer();
                global::FFImageLoading.Forms.CachedImage liveIcon = new global::FFImageLoading.Forms.CachedImage();
                global::Xamarin.Forms.TapGestureRecognizer vodTap = new global::Xamarin.Forms.TapGestureRecognizer();
                global::FFImageLoading.Forms.CachedImage vodIcon = new global::FFImageLoading.Forms.CachedImage();
                global::Xamarin.Forms.TapGestureRecognizer trailerTap = new global::Xamarin.Forms.TapGestureRecognizer();
                global::FFImageLoading.Forms.CachedImage trailerIcon = new global::FFImageLoading.Forms.CachedImage();
                global::Xamarin.Forms.Button liveButton = new global::Xamarin.Forms.Button();
                global::Xamarin.Forms.Button vodButton = new global::Xamarin.Forms.Button();
                global::Xamarin.Forms.Button trailerButton = new global::Xamarin.Forms.Button();
                global::Xamarin.Forms.ContentPresenter contentPresenter = new global::Xamarin.Forms.ContentPresenter();
                global::Xamarin.Forms.Grid naviBar = new global::Xamarin.Forms.Grid();
                global::Xamarin.Forms.Internals.NameScope nameScope = new global::Xamarin.Forms.Internals.NameScope();
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(naviBar, nameScope);
                ((global::Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("NaviBar", naviBar);
                if (naviBar.StyleId == null) {
                    naviBar.StyleId = "NaviBar";
                }
                ((global::Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("LiveIcon", liveIcon);
                if (liveIcon.StyleId == null) {
                    liveIcon.StyleId = "LiveIcon";
                }
                ((global::Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("VODIcon", vodIcon);
                if (vodIcon.StyleId == null) {
                    vodIcon.StyleId = "VODIcon";
                }
                ((global::Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("TrailerIcon", trailerIcon);
                if (trailerIcon.StyleId == null) {
                    trailerIcon.StyleId = "TrailerIcon";
                }
                ((global::Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("LiveButton", liveButton);
                if (liveButton.StyleId == null) {
                    liveButton.StyleId = "LiveButton";
                }
                ((global::Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("VodButton", vodButton);
                if (vodButton.StyleId == null) {
                    vodButton.StyleId = "VodButton";
                }
                ((global::Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("TrailerButton", trailerButton);
                if (trailerButton.StyleId == null) {
                    trailerButton.StyleId = "TrailerButton";
                }
                naviBar.SetValue(global::Xamarin.Forms.Grid.ColumnSpacingProperty, 0d);
                naviBar.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
                naviBar.SetValue(global::Xamarin.Forms.Grid.RowSpacingProperty, 0d);
                naviBarRowHeight.Phone = new global::Xamarin.Forms.GridLength(56);
                naviBarRowHeight.Tablet = new global::Xamarin.Forms.GridLength(60);
                naviBarRow.SetValue(global::Xamarin.Forms.RowDefinition.HeightProperty, (global::Xamarin.Forms.GridLength)naviBarRowHeight);
                naviBar.RowDefinitions.Add(naviBarRow);
                contentRow.SetValue(global::Xamarin.Forms.RowDefinition.HeightProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("Auto"));
                naviBar.RowDefinitions.Add(contentRow);
                background.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                background.SetValue(global::Xamarin.Forms.Grid.RowSpanProperty, 2);
                background.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
                background.SetValue(global::Xamarin.Forms.Grid.ColumnSpanProperty, 6);
                background.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, new global::Xamarin.Forms.Color(0.062745101749897, 0.14509804546833038, 0.2549019753932953, 1D));
                naviBar.Children.Add(background);
                backImage.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                backImage.SetValue(global::Xamarin.Forms.Grid.RowSpanProperty, 2);
                backImage.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
                backImage.SetValue(global::Xamarin.Forms.Grid.ColumnSpanProperty, 1);
                backImage.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(25, 27, 25, 15));
                backImage.SetValue(global::Xamarin.Forms.Image.AspectProperty, global::Xamarin.Forms.Aspect.AspectFit);
                backImage.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Start);
                backImage.SetValue(global::Xamarin.Forms.Image.SourceProperty, new global::Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString("back_white.png"));
                backImage.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
                backImage.SetValue(global::Xamarin.Forms.VisualElement.WidthRequestProperty, 30D);
                backTap.Tapped += root.BackCommand;
                backImage.GestureRecognizers.Add(backTap);
                naviBar.Children.Add(backImage);
                titleBackground.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                titleBackground.SetValue(global::Xamarin.Forms.Grid.RowSpanProperty, 2);
                titleBackground.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
                titleBackground.SetValue(global::Xamarin.Forms.Grid.ColumnSpanProperty, 2);
                titleBackground.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, new global::Xamarin.Forms.Color(0.062745101749897, 0.14509804546833038, 0.2549019753932953, 1D));
                titleBackground.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
                titleBackground.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
                naviBar.Children.Add(titleBackground);
                titleLabel.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                titleLabel.SetValue(global::Xamarin.Forms.Grid.RowSpanProperty, 2);
                titleLabel.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
                titleLabel.SetValue(global::Xamarin.Forms.Grid.ColumnSpanProperty, 3);
                titleLabel.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0, 15, 0, 0));
                titleLabel.SetValue(global::Xamarin.Forms.Label.FontProperty, new global::Xamarin.Forms.FontTypeConverter().ConvertFromInvariantString("Bold, 24"));
                titleLabel.FontFamily = (System.String)root.Resources["BoldFont"];
                titleLabel.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.StartAndExpand);
                titleLabel.SetValue(global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Start"));
                titleLabel.SetValue(global::Xamarin.Forms.Label.TextColorProperty, global::Xamarin.Forms.Color.White);
                titleLabel.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
                titleLabel.SetValue(global::Xamarin.Forms.Label.VerticalTextAlignmentProperty, new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"));
                brandSpan.SetValue(global::Xamarin.Forms.Span.TextProperty, "BEAM ");
                brandSpan.SetValue(global::Xamarin.Forms.Span.TextColorProperty, global::Xamarin.Forms.Color.White);
                titleText.Spans.Add(brandSpan);
                tvSpan.SetValue(global::Xamarin.Forms.Span.TextProperty, "TV");
                tvSpan.SetValue(global::Xamarin.Forms.Span.TextColorProperty, global::Xamarin.Forms.Color.Red);
                titleText.Spans.Add(tvSpan);
                titleLabel.SetValue(global::Xamarin.Forms.Label.FormattedTextProperty, titleText);
                titleFontSize.Phone = 24;
                titleFontSize.Tablet = 38;
                titleLabel.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, ((global::System.Double)(titleFontSize)));
                naviBar.Children.Add(titleLabel);
                liveIcon.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                liveIcon.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 3);
                liveIcon.SetValue(global::Xamarin.Forms.Grid.ColumnSpanProperty, 1);
                liveIcon.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0, 10, 0, -8));
                liveIcon.SetValue(global::FFImageLoading.Forms.CachedImage.AspectProperty, global::Xamarin.Forms.Aspect.AspectFit);
                liveIcon.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
                liveIcon.SetValue(global::FFImageLoading.Forms.CachedImage.SourceProperty, new global::FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("yellow_live.png"));
                liveIcon.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
                liveIcon.SetValue(global::Xamarin.Forms.VisualElement.WidthRequestProperty, 100D);
                liveIcon.GestureRecognizers.Add(liveTap);
                naviBar.Children.Add(liveIcon);
                vodIcon.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                vodIcon.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 4);
                vodIcon.SetValue(global::Xamarin.Forms.Grid.ColumnSpanProperty, 1);
                vodIcon.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0, 10, 0, -8));
                vodIcon.SetValue(global::FFImageLoading.Forms.CachedImage.AspectProperty, global::Xamarin.Forms.Aspect.AspectFit);
                vodIcon.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
                vodIcon.SetValue(global::FFImageLoading.Forms.CachedImage.SourceProperty, new global::FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("white_vod.png"));
                vodIcon.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
                vodIcon.SetValue(global::Xamarin.Forms.VisualElement.WidthRequestProperty, 100D);
                vodIcon.GestureRecognizers.Add(vodTap);
                naviBar.Children.Add(vodIcon);
                trailerIcon.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                trailerIcon.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 5);
                trailerIcon.SetValue(global::Xamarin.Forms.Grid.ColumnSpanProperty, 1);
                trailerIcon.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0, 10, 0, -8));
                trailerIcon.SetValue(global::FFImageLoading.Forms.CachedImage.AspectProperty, global::Xamarin.Forms.Aspect.AspectFit);
                trailerIcon.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
                trailerIcon.SetValue(global::FFImageLoading.Forms.CachedImage.SourceProperty, new global::FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("white_trailers.png"));
                trailerIcon.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
                trailerIcon.SetValue(global::Xamarin.Forms.VisualElement.WidthRequestProperty, 100D);
                trailerIcon.GestureRecognizers.Add(trailerTap);
                naviBar.Children.Add(trailerIcon);
                liveButton.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                liveButton.SetValue(global::Xamarin.Forms.Grid.RowSpanProperty, 2);
                liveButton.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 3);
                liveButton.SetValue(global::Xamarin.Forms.Grid.ColumnSpanProperty, 1);
                liveButton.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.Transparent);
                liveButton.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
                liveButton.SetValue(global::Xamarin.Forms.VisualElement.OpacityProperty, 0.3D);
                liveButton.Pressed += root.OnTappedLive;
                liveButton.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
                naviBar.Children.Add(liveButton);
                vodButton.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                vodButton.SetValue(global::Xamarin.Forms.Grid.RowSpanProperty, 2);
                vodButton.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 4);
                vodButton.SetValue(global::Xamarin.Forms.Grid.ColumnSpanProperty, 1);
                vodButton.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.Transparent);
                vodButton.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
                vodButton.SetValue(global::Xamarin.Forms.VisualElement.OpacityProperty, 0.3D);
                vodButton.Pressed += root.OnTappedVOD;
                vodButton.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
                naviBar.Children.Add(vodButton);
                trailerButton.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                trailerButton.SetValue(global::Xamarin.Forms.Grid.RowSpanProperty, 2);
                trailerButton.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 5);
                trailerButton.SetValue(global::Xamarin.Forms.Grid.ColumnSpanProperty, 1);
                trailerButton.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.Transparent);
                trailerButton.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
                trailerButton.SetValue(global::Xamarin.Forms.VisualElement.OpacityProperty, 0.3D);
                trailerButton.Pressed += root.OnTappedTrailers;
                trailerButton.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
                naviBar.Children.Add(trailerButton);
                contentPresenter.SetValue(global::Xamarin.Forms.Grid.RowProperty, 1);
                contentPresenter.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
                contentPresenter.SetValue(global::Xamarin.Forms.Grid.ColumnSpanProperty, 6);
                contentPresenter.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
                contentPresenter.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
                naviBar.Children.Add(contentPresenter);
                return naviBar;
            }
        }
    }
}
