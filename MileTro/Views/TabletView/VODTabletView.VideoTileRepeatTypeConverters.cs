/*
 * Builds one video tile as a Xamarin.Forms grid in code. The grid has two rows and two columns.
 * The cover image fills the top row. A dark bar in the fixed-height bottom row shows the title. A
 * premium tag overlays the top-left and a "more" icon overlays the top-right. Each visual binds to
 * properties of the tile's binding context (ImageUrl, IsPpv, VideoTitle), so the same template
 * serves every item it is applied to.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace MileTro.Views.TabletView {
    public partial class VODTabletView : ContentView {
        Grid LoadDataTemplate() {
            var result = new Grid { Padding = new Thickness(0), RowSpacing = 0 };
            // The star row takes whatever height the 40-unit bottom row leaves. For example, a
            // 240-high tile gives the image row 200. The two star columns split the width evenly.
            result.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
            result.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("40") });
            result.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
            result.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });

            // Added before the title label so the label draws on top of this bar, since grid
            // children stack in the order they are added.
            var titleBar = new BoxView { BackgroundColor = Color.FromRgba(62, 62, 62, 255) };
            Grid.SetRow(titleBar, 1);
            Grid.SetRowSpan(titleBar, 1);
            Grid.SetColumnSpan(titleBar, 2);
            result.Children.Add(titleBar);

            // The image spans both columns. It is added before the premium label and the icon so
            // those two overlay it.
            var coverImage = new CachedImage {
                Aspect = Aspect.Fill,
                DownsampleHeight = 200,
                DownsampleToViewSize = true,
                HeightRequest = 200,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(coverImage, 0);
            Grid.SetColumnSpan(coverImage, 2);
            coverImage.SetBinding(CachedImage.SourceProperty, "ImageUrl");
            result.Children.Add(coverImage);

            // The OnIdiom font size gives 12 on phones and 13 on tablets.
            var premiumLabel = new Label {
                Margin = new Thickness(0, 10, 0, 0),
                BackgroundColor = Color.Yellow,
                FontAttributes = (FontAttributes)new FontAttributesConverter().ConvertFromInvariantString("Bold"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center"),
                VerticalOptions = LayoutOptions.Start,
                FontSize = new OnIdiom<double> { Phone = 12, Tablet = 13 },
                Text = "PREMIUM",
                TextColor = Color.Red
            };
            Grid.SetRow(premiumLabel, 0);
            Grid.SetColumn(premiumLabel, 0);
            premiumLabel.SetDynamicResource(Label.FontFamilyProperty, "NormalFont");
            // The tag appears only while the bound IsPpv value is true.
            premiumLabel.SetBinding(VisualElement.IsVisibleProperty, "IsPpv");
            result.Children.Add(premiumLabel);

            var moreImage = new Image {
                ClassId = "popup",
                Margin = new Thickness(0, 10, 0, 0),
                HeightRequest = 25,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = (ImageSource)new ImageSourceConverter().ConvertFromInvariantString("more.png"),
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(moreImage, 0);
            Grid.SetColumn(moreImage, 1);
            var moreTap = new TapGestureRecognizer();
            // Binding to "." passes the tile's whole binding-context item as the tap's command
            // parameter.
            moreTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            // Each tile gets its own recognizer subscribed to the same shared handler.
            moreTap.Tapped += ContentPartnersVideoShare_Tapped;
            moreImage.GestureRecognizers.Add(moreTap);
            result.Children.Add(moreImage);

            var titleLabel = new Label {
                Margin = new Thickness(3, 0),
                FontAttributes = (FontAttributes)new FontAttributesConverter().ConvertFromInvariantString("Bold"),
                FontSize = 13,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center"),
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.White,
                VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center")
            };
            Grid.SetRow(titleLabel, 1);
            Grid.SetColumnSpan(titleLabel, 2);
            // A dynamic resource lets the label pick up a later change to "NormalFont" without
            // rebuilding the tile.
            titleLabel.SetDynamicResource(Label.FontFamilyProperty, "NormalFont");
            titleLabel.SetBinding(Label.TextProperty, "VideoTitle");
            result.Children.Add(titleLabel);
            return result;
        }
    }
}
