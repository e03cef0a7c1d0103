/*
 * Builds the two control templates that frame app pages. Each is a factory that, whenever a page
 * applies it, creates a fresh two-row grid. The top row is a navy header with a tappable back
 * area, and the bottom row shows the page's own content through a ContentPresenter. The standard
 * template also shows a title and can be hidden, both through template bindings on the templated
 * control's parent. The modal variant drops the title, the grid background and the visibility
 * binding, and sends one of its two tap targets to BackCommand instead.
 */
using Xamarin.Forms;

namespace MileTro
{
    public partial class App
    {
        internal ControlTemplate CreateApplicationBasePageTemplate()
        {
            // The lambda runs each time the template is applied, so every page gets its own grid,
            // gesture recognizers and handler subscriptions rather than sharing one instance.
            return new ControlTemplate(() =>
            {
                var mainGrid = new Grid()
                {
                    BackgroundColor = Color.FromRgb(16, 37, 65),
                    ColumnSpacing = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    RowDefinitions =
                    {
                        new RowDefinition
                        {
                            // Header height follows the device idiom, 56 on phones and 80 on
                            // tablets, and the star row below takes all remaining height for the
                            // page content.
                            Height = new OnIdiom<GridLength>
                            {
                                Phone = new GridLength(56),
                                Tablet = new GridLength(80),
                            }
                        },
                        new RowDefinition
                        {
                            Height = new GridLength(1, GridUnitType.Star)
                        },
                    },
                };
                // The path is resolved from the templated control and steps to its Parent, so that
                // object must expose IsNavVisible. When it is false, the whole grid is hidden,
                // including both the header and the content.
                mainGrid.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding("Parent.IsNavVisible"));

                // The coloured box and the back image each get their own recognizer and both send
                // taps to PopAsyncCommand, so a tap on the box around the icon acts like a tap on
                // the icon.
                var containerTap = new TapGestureRecognizer();
                containerTap.Tapped += PopAsyncCommand;
                BoxView voiceIconContainer = new BoxView
                {
                    BackgroundColor = Color.FromRgb(16, 37, 65),
                    GestureRecognizers = { containerTap }
                };
                Grid.SetRow(voiceIconContainer, 0);
                Grid.SetColumn(voiceIconContainer, 0);
                Grid.SetColumnSpan(voiceIconContainer, 1);
                mainGrid.Children.Add(voiceIconContainer);

                // The image is added after the box, so it is drawn above it in the same cell. Its
                // vertical margins of 27 and 15 leave 56 − 42 = 14 units of height for the icon on
                // a phone and 80 − 42 = 38 on a tablet.
                var backTap = new TapGestureRecognizer();
                backTap.Tapped += PopAsyncCommand;
                var backButton = new Image
                {
                    Margin = new Thickness(25, 27, 25, 15),
                    Aspect = Aspect.AspectFit,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Source = "back_white.png",
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 30,
                    GestureRecognizers = { backTap }
                };
                Grid.SetRow(backButton, 0);
                Grid.SetColumn(backButton, 0);
                Grid.SetColumnSpan(backButton, 1);
                mainGrid.Children.Add(backButton);

                // It spans columns 1 to 3. No ColumnDefinitions are declared, so the columns come
                // only from these placements.
                var headerContainer = new BoxView
                {
                    BackgroundColor = Color.FromRgb(16, 37, 65),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                };
                Grid.SetRow(headerContainer, 0);
                Grid.SetColumn(headerContainer, 1);
                Grid.SetColumnSpan(headerContainer, 3);
                mainGrid.Children.Add(headerContainer);

                // Resources["BoldFont"] is read on every template instantiation, not when this
                // method is called, so that key must hold a string by the time a page applies the
                // template.
                var viewTitle = new Label
                {
                    Margin = new Thickness(0, 8, 0, 0),
                    FontAttributes = FontAttributes.Bold,
                    FontFamily = (string)Resources["BoldFont"],
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Color.White,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = new OnIdiom<double>
                    {
                        Phone = 24,
                        Tablet = 40,
                    },
                };
                // This binds to FormattedText, so the parent's NavTitle is expected to be a
                // FormattedString. The label is added after headerContainer so it is drawn over
                // it.
                viewTitle.SetBinding(Label.FormattedTextProperty, new TemplateBinding("Parent.NavTitle"));
                Grid.SetRow(viewTitle, 0);
                Grid.SetColumn(viewTitle, 1);
                Grid.SetColumnSpan(viewTitle, 3);
                mainGrid.Children.Add(viewTitle);

                var contentPresenter = new ContentPresenter
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // It sits in row 1 across columns 0 to 4, one column past the header's 0 to 3.
                Grid.SetRow(contentPresenter, 1);
                Grid.SetColumn(contentPresenter, 0);
                Grid.SetColumnSpan(contentPresenter, 5);
                mainGrid.Children.Add(contentPresenter);

                return mainGrid;
            });
        }

        /// <summary>
        /// Uses the same two-row layout as CreateApplicationBasePageTemplate, but the grid has no
        /// background colour, no IsNavVisible binding and no title label, and the header box covers
        /// only column 1.
        /// </summary>
        internal ControlTemplate CreateApplicationBaseModalPageTemplate()
        {
            return new ControlTemplate(() =>
            {
                var mainGrid = new Grid()
                {
                    ColumnSpacing = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    RowDefinitions =
                    {
                        new RowDefinition
                        {
                            Height = new OnIdiom<GridLength>
                            {
                                Phone = new GridLength(56),
                                Tablet = new GridLength(80),
                            }
                        },
                        new RowDefinition
                        {
                            Height = new GridLength(1, GridUnitType.Star)
                        },
                    },
                };

                var containerTap = new TapGestureRecognizer();
                // Here the box behind the icon calls BackCommand while the icon itself calls
                // PopAsyncCommand, so which handler runs depends on whether the tap lands on the
                // image or on the surrounding box.
                containerTap.Tapped += BackCommand;
                BoxView voiceIconContainer = new BoxView
                {
                    BackgroundColor = Color.FromRgb(16, 37, 65),
                    GestureRecognizers = { containerTap }
                };
                Grid.SetRow(voiceIconContainer, 0);
                Grid.SetColumn(voiceIconContainer, 0);
                Grid.SetColumnSpan(voiceIconContainer, 1);
                mainGrid.Children.Add(voiceIconContainer);

                var headerContainer = new BoxView
                {
                    BackgroundColor = Color.FromRgb(16, 37, 65),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                };
                Grid.SetRow(headerContainer, 0);
                Grid.SetColumn(headerContainer, 1);
                mainGrid.Children.Add(headerContainer);

                var backTap = new TapGestureRecognizer();
                backTap.Tapped += PopAsyncCommand;
                // It has a top margin of 20 instead of 27 and no WidthRequest. On a phone the
                // margins leave 56 − 35 = 21 units of height for the icon, and 80 − 35 = 45 on a
                // tablet.
                var backButton = new Image
                {
                    Margin = new Thickness(25, 20, 25, 15),
                    Aspect = Aspect.AspectFit,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Source = "back_white.png",
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    GestureRecognizers = { backTap }
                };
                Grid.SetRow(backButton, 0);
                Grid.SetColumn(backButton, 0);
                Grid.SetColumnSpan(backButton, 1);
                mainGrid.Children.Add(backButton);

                var contentPresenter = new ContentPresenter
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // The presenter is added last in both templates, so the page content is the final
                // child of the grid and is drawn above anything that overlaps it.
                Grid.SetRow(contentPresenter, 1);
                Grid.SetColumn(contentPresenter, 0);
                Grid.SetColumnSpan(contentPresenter, 5);
                mainGrid.Children.Add(contentPresenter);

                return mainGrid;
            });
        }
    }
}
