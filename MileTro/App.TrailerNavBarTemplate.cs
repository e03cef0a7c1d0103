/*
 * Builds a fresh Grid on each call that frames a page: a dark bar over its first two rows and the
 * page's own content in the third. The bar holds a back image, a two-colour title and three image
 * tabs, each covered by a transparent button. Handlers and the bold font come from root, the App
 * instance set on this object when the template is registered. That is how presses reach
 * BackCommand, OnTappedLive, OnTappedVOD and OnTappedTrailers. Named children go into the grid's
 * own name scope.
 */
namespace MileTro {
    
    
    public partial class App : global::Xamarin.Forms.Application {
        
        private sealed partial class NaviBarTemplate {
            
            /// <summary>
            /// Every control is created first and configured afterwards, and nothing is kept
            /// between calls. A ControlTemplate needs this, because one element cannot sit in two
            /// pages at once.
            /// </summary>
            internal object LoadDataTemplate() {
                // Row 0's height depends on the device idiom: the cast below picks 56 on a phone
                // and 60 on a tablet.
                global::Xamarin.Forms.OnIdiom<global::Xamarin.Forms.GridLength> iOSgridLength = new global::Xamarin.Forms.OnIdiom<global::Xamarin.Forms.GridLength>();
                global::Xamarin.Forms.RowDefinition iOSrowDefinition = new global::Xamarin.Forms.RowDefinition();
                global::Xamarin.Forms.RowDefinition rowDefinition = new global::Xamarin.Forms.RowDefinition();
                global::Xamarin.Forms.RowDefinition rowDefinition1 = new global::Xamarin.Forms.RowDefinition();
                global::Xamarin.Forms.BoxView boxView = new global::Xamarin.Forms.BoxView();
                global::Xamarin.Forms.TapGestureRecognizer Backbuttontap = new global::Xamarin.Forms.TapGestureRecognizer();
                global::Xamarin.Forms.Image backbutton = new global::Xamarin.Forms.Image();
                global::Xamarin.Forms.BoxView boxView1 = new global::Xamarin.Forms.BoxView();
                global::Xamarin.Forms.Span span = new global::Xamarin.Forms.Span();
                global::Xamarin.Forms.Span span1 = new global::Xamarin.Forms.Span();
                global::Xamarin.Forms.FormattedString formattedString = new global::Xamarin.Forms.FormattedString();
                global::Xamarin.Forms.OnIdiom<double> iOSdouble = new global::Xamarin.Forms.OnIdiom<double>();
                global::Xamarin.Forms.Label marketLabel = new global::Xamarin.Forms.Label();
                global::Xamarin.Forms.TapGestureRecognizer Livebuttontap = new global::Xamarin.Forms.TapGestureRecognizer();
                global::FFImageLoading.Forms.CachedImage liveIcon = new global::FFImageLoading.Forms.CachedImage();
                global::Xamarin.Forms.TapGestureRecognizer VODbuttontap = new global::Xamarin.Forms.TapGestureRecognizer();
                global::FFImageLoading.Forms.CachedImage vODIcon = new global::FFImageLoading.Forms.CachedImage();
                global::Xamarin.Forms.TapGestureRecognizer Trailerbuttontap = new global::Xamarin.Forms.TapGestureRecognizer();
                global::FFImageLoading.Forms.CachedImage trailerIcon = new global::FFImageLoading.Forms.CachedImage();
                global::Xamarin.Forms.Button liveButton = new global::Xamarin.Forms.Button();
                global::Xamarin.Forms.Button vodButton = new global::Xamarin.Forms.Button();
                global::Xamarin.Forms.Button TrailerButton = new global::Xamarin.Forms.Button();
                global::Xamarin.Forms.ContentPresenter contentPresenter = new global::Xamarin.Forms.ContentPresenter();
                global::Xamarin.Forms.Grid NaviBar = new global::Xamarin.Forms.Grid();
                // The scope belongs to this copy of the grid, so the same names can be registered
                // again on the next call without a duplicate-name error, and they resolve only
                // within this copy.
                global::Xamarin.Forms.Internals.NameScope __namescope = new global::Xamarin.Forms.Internals.NameScope();
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(NaviBar, __namescope);
                ((global::Xamarin.Forms.Internals.INameScope)__namescope).RegisterName("NaviBar", NaviBar);
                // StyleId takes the registered name only when nothing set it earlier; these
                // objects are new, so each ends with its own name.
                if ((NaviBar.StyleId == null)) {
                    NaviBar.StyleId = "NaviBar";
                }
                ((global::Xamarin.Forms.Internals.INameScope)__namescope).RegisterName("LiveIcon", liveIcon);
                if ((liveIcon.StyleId == null)) {
                    liveIcon.StyleId = "LiveIcon";
                }
                ((global::Xamarin.Forms.Internals.INameScope)__namescope).RegisterName("VODIcon", vODIcon);
                if ((vODIcon.StyleId == null)) {
                    vODIcon.StyleId = "VODIcon";
                }
                ((global::Xamarin.Forms.Internals.INameScope)__namescope).RegisterName("TrailerIcon", trailerIcon);
                if ((trailerIcon.StyleId == null)) {
                    trailerIcon.StyleId = "TrailerIcon";
                }
                ((global::Xamarin.Forms.Internals.INameScope)__namescope).RegisterName("LiveButton", liveButton);
                if ((liveButton.StyleId == null)) {
                    liveButton.StyleId = "LiveButton";
                }
                ((global::Xamarin.Forms.Internals.INameScope)__namescope).RegisterName("VodButton", vodButton);
                if ((vodButton.StyleId == null)) {
                    vodButton.StyleId = "VodButton";
                }
                ((global::Xamarin.Forms.Internals.INameScope)__namescope).RegisterName("TrailerButton", TrailerButton);
                if ((TrailerButton.StyleId == null)) {
                    TrailerButton.StyleId = "TrailerButton";
                }
                // Zero spacing keeps the background boxes in neighbouring cells touching, so the
                // bar shows as one strip of colour.
                NaviBar.ColumnSpacing = 0;
                NaviBar.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                NaviBar.RowSpacing = 0;
                // The converter turns "56" into an absolute length of 56 units, "Auto" into a row
                // sized by its content, and "*" into a row that takes the height left over.
                iOSgridLength.Phone = ((global::Xamarin.Forms.GridLength)(new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("56")));
                iOSgridLength.Tablet = ((global::Xamarin.Forms.GridLength)(new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("60")));
                iOSrowDefinition.Height = ((global::Xamarin.Forms.GridLength)(iOSgridLength));
                NaviBar.RowDefinitions.Add(iOSrowDefinition);
                // No child sits in row 1 alone; only children spanning rows 0 and 1 reach it.
                rowDefinition.Height = ((global::Xamarin.Forms.GridLength)(new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("Auto")));
                NaviBar.RowDefinitions.Add(rowDefinition);
                // Row 2 takes the remaining height and holds the content presenter.
                rowDefinition1.Height = ((global::Xamarin.Forms.GridLength)(new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("*")));
                NaviBar.RowDefinitions.Add(rowDefinition1);
                // No column definitions are given, so the columns come only from the indexes the
                // children use, 0 to 5.
                global::Xamarin.Forms.Grid.SetRow(boxView, 0);
                global::Xamarin.Forms.Grid.SetRowSpan(boxView, 2);
                global::Xamarin.Forms.Grid.SetColumn(boxView, 0);
                global::Xamarin.Forms.Grid.SetColumnSpan(boxView, 6);
                // Children are drawn in the order they are added. This box spans all six columns
                // over rows 0 and 1, so it lies beneath everything else in the bar.
                boxView.BackgroundColor = new global::Xamarin.Forms.Color(0.06274510174989700, 0.1450980454683304, 0.2549019753932953, 1D);
                NaviBar.Children.Add(boxView);
                global::Xamarin.Forms.Grid.SetRow(backbutton, 0);
                global::Xamarin.Forms.Grid.SetRowSpan(backbutton, 2);
                global::Xamarin.Forms.Grid.SetColumn(backbutton, 0);
                global::Xamarin.Forms.Grid.SetColumnSpan(backbutton, 1);
                // The tap target is the image's own bounds, so these margins shrink the area that
                // responds inside column 0.
                backbutton.Margin = new global::Xamarin.Forms.Thickness(25, 27, 25, 15);
                backbutton.Aspect = global::Xamarin.Forms.Aspect.AspectFit;
                backbutton.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start;
                backbutton.Source = ((global::Xamarin.Forms.ImageSource)(new global::Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString("back_white.png")));
                backbutton.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                backbutton.WidthRequest = 30D;
                // root must be set before this method runs, because it is dereferenced here, for
                // the font and for the three Pressed handlers below.
                Backbuttontap.Tapped += root.BackCommand;
                backbutton.GestureRecognizers.Add(Backbuttontap);
                NaviBar.Children.Add(backbutton);
                global::Xamarin.Forms.Grid.SetRow(boxView1, 0);
                global::Xamarin.Forms.Grid.SetRowSpan(boxView1, 2);
                global::Xamarin.Forms.Grid.SetColumn(boxView1, 1);
                global::Xamarin.Forms.Grid.SetColumnSpan(boxView1, 2);
                boxView1.BackgroundColor = new global::Xamarin.Forms.Color(0.06274510174989700, 0.1450980454683304, 0.2549019753932953, 1D);
                boxView1.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                boxView1.VerticalOptions = global::Xamarin.Forms.LayoutOptions.CenterAndExpand;
                NaviBar.Children.Add(boxView1);
                // The label covers columns 1 to 3, so it overlaps the Live cell; the Live icon and
                // button are added later and are drawn above it.
                global::Xamarin.Forms.Grid.SetRow(marketLabel, 0);
                global::Xamarin.Forms.Grid.SetRowSpan(marketLabel, 2);
                global::Xamarin.Forms.Grid.SetColumn(marketLabel, 1);
                global::Xamarin.Forms.Grid.SetColumnSpan(marketLabel, 3);
                marketLabel.Margin = new global::Xamarin.Forms.Thickness(0, 15, 0, 0);
                // The Font is set first; the FontFamily and FontSize assignments that follow
                // replace those parts of it.
                marketLabel.SetValue(global::Xamarin.Forms.Label.FontProperty, new global::Xamarin.Forms.FontTypeConverter().ConvertFromInvariantString("Bold, 24"));
                // The lookup happens each time the template is built, so BoldFont must be in App's
                // resources by then, or the indexer throws.
                marketLabel.FontFamily = ((string)(root.Resources["BoldFont"]));
                marketLabel.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                marketLabel.HorizontalTextAlignment = ((global::Xamarin.Forms.TextAlignment)(new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Start")));
                marketLabel.TextColor = global::Xamarin.Forms.Color.White;
                marketLabel.VerticalOptions = global::Xamarin.Forms.LayoutOptions.CenterAndExpand;
                marketLabel.VerticalTextAlignment = ((global::Xamarin.Forms.TextAlignment)(new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center")));
                // The two spans form one line with the second word in red; the trailing space in
                // the first span is the gap between the words.
                span.Text = "BEAM ";
                span.TextColor = global::Xamarin.Forms.Color.White;
                formattedString.Spans.Add(span);
                span1.Text = "TV";
                span1.TextColor = global::Xamarin.Forms.Color.Red;
                formattedString.Spans.Add(span1);
                marketLabel.FormattedText = formattedString;
                // Converting to double picks 24 on a phone and 38 on a tablet. Because this comes
                // after the Font, it sets the final size.
                iOSdouble.Phone = ((double)(24));
                iOSdouble.Tablet = ((double)(38));
                marketLabel.FontSize = ((double)(iOSdouble));
                NaviBar.Children.Add(marketLabel);
                // The three icons sit in row 0 only, in columns 3, 4 and 5, one tab per column.
                global::Xamarin.Forms.Grid.SetRow(liveIcon, 0);
                global::Xamarin.Forms.Grid.SetColumn(liveIcon, 3);
                global::Xamarin.Forms.Grid.SetColumnSpan(liveIcon, 1);
                // The negative bottom margin lets each icon reach 8 units below its slot in row 0.
                liveIcon.Margin = new global::Xamarin.Forms.Thickness(0, 10, 0, -8);
                liveIcon.Aspect = global::Xamarin.Forms.Aspect.AspectFit;
                liveIcon.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Center;
                // The FFImageLoading converter turns the file name into a source for the cached
                // image.
                liveIcon.Source = ((global::Xamarin.Forms.ImageSource)(new global::FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("white_live.png")));
                liveIcon.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
                liveIcon.WidthRequest = 100D;
                liveIcon.GestureRecognizers.Add(Livebuttontap);
                NaviBar.Children.Add(liveIcon);
                global::Xamarin.Forms.Grid.SetRow(vODIcon, 0);
                global::Xamarin.Forms.Grid.SetColumn(vODIcon, 4);
                global::Xamarin.Forms.Grid.SetColumnSpan(vODIcon, 1);
                vODIcon.Margin = new global::Xamarin.Forms.Thickness(0, 10, 0, -8);
                vODIcon.Aspect = global::Xamarin.Forms.Aspect.AspectFit;
                vODIcon.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Center;
                vODIcon.Source = ((global::Xamarin.Forms.ImageSource)(new global::FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("white_vod.png")));
                vODIcon.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
                vODIcon.WidthRequest = 100D;
                vODIcon.GestureRecognizers.Add(VODbuttontap);
                NaviBar.Children.Add(vODIcon);
                global::Xamarin.Forms.Grid.SetRow(trailerIcon, 0);
                global::Xamarin.Forms.Grid.SetColumn(trailerIcon, 5);
                global::Xamarin.Forms.Grid.SetColumnSpan(trailerIcon, 1);
                trailerIcon.Margin = new global::Xamarin.Forms.Thickness(0, 10, 0, -8);
                trailerIcon.Aspect = global::Xamarin.Forms.Aspect.AspectFit;
                trailerIcon.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Center;
                trailerIcon.Source = ((global::Xamarin.Forms.ImageSource)(new global::FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("yellow_trailers.png")));
                trailerIcon.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
                trailerIcon.WidthRequest = 100D;
                trailerIcon.GestureRecognizers.Add(Trailerbuttontap);
                NaviBar.Children.Add(trailerIcon);
                // Each button is added after its icon, so it lies on top of it, spanning rows 0
                // and 1 of the same column. Its Pressed event is what reaches root.
                global::Xamarin.Forms.Grid.SetRow(liveButton, 0);
                global::Xamarin.Forms.Grid.SetRowSpan(liveButton, 2);
                global::Xamarin.Forms.Grid.SetColumn(liveButton, 3);
                global::Xamarin.Forms.Grid.SetColumnSpan(liveButton, 1);
                liveButton.BackgroundColor = global::Xamarin.Forms.Color.Transparent;
                liveButton.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                // The transparent background and 0.3 opacity keep the icon beneath visible through
                // the button.
                liveButton.Opacity = 0.3D;
                // Pressed fires when the finger goes down, unlike Clicked, which waits for
                // release.
                liveButton.Pressed += root.OnTappedLive;
                liveButton.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                NaviBar.Children.Add(liveButton);
                global::Xamarin.Forms.Grid.SetRow(vodButton, 0);
                global::Xamarin.Forms.Grid.SetRowSpan(vodButton, 2);
                global::Xamarin.Forms.Grid.SetColumn(vodButton, 4);
                global::Xamarin.Forms.Grid.SetColumnSpan(vodButton, 1);
                vodButton.BackgroundColor = global::Xamarin.Forms.Color.Transparent;
                vodButton.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                vodButton.Opacity = 0.3D;
                vodButton.Pressed += root.OnTappedVOD;
                vodButton.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                NaviBar.Children.Add(vodButton);
                global::Xamarin.Forms.Grid.SetRow(TrailerButton, 0);
                global::Xamarin.Forms.Grid.SetRowSpan(TrailerButton, 2);
                global::Xamarin.Forms.Grid.SetColumn(TrailerButton, 5);
                global::Xamarin.Forms.Grid.SetColumnSpan(TrailerButton, 1);
                TrailerButton.BackgroundColor = global::Xamarin.Forms.Color.Transparent;
                TrailerButton.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                TrailerButton.Opacity = 0.3D;
                TrailerButton.Pressed += root.OnTappedTrailers;
                TrailerButton.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                NaviBar.Children.Add(TrailerButton);
                // This shows the content of the element the template is applied to, across all six
                // columns below the bar.
                global::Xamarin.Forms.Grid.SetRow(contentPresenter, 2);
                global::Xamarin.Forms.Grid.SetColumn(contentPresenter, 0);
                global::Xamarin.Forms.Grid.SetColumnSpan(contentPresenter, 6);
                contentPresenter.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                contentPresenter.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                NaviBar.Children.Add(contentPresenter);
                // The grid is returned as object, the type a ControlTemplate factory must return.
                return NaviBar;
            }
        }
    }
}
