/*
 * Builds, in code, the tile for one video in the tablet VOD list. The tile is a two-row,
 * two-column grid with a thumbnail across the top row, a "PREMIUM" badge and a "more" icon laid
 * over the thumbnail, and a wrapped title on a dark strip below. Each tile reads ImageUrl, IsPpv
 * and VideoTitle from its binding context. Tapping the icon sends the whole item to
 * ContentPartnersVideoShare_Tapped. Both labels take their font family from GetFontResource.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace MileTro.Views.TabletView
{
    /// <summary>
    /// VOD list for Tablet
    /// </summary>
    public partial class VODListTabletView : ContentPage
    {
        /// <summary>
        /// Each call returns a new, unattached grid, and its bindings stay empty until a
        /// BindingContext is set on it.
        /// </summary>
        private View LoadDataTemplate()
		{
			// These locals capture children created inside the object initializer, so grid
			// positions, bindings and the tap handler can be attached after the grid exists.
			RowDefinition rowDefinition;
			RowDefinition rowDefinition2;
			ColumnDefinition columnDefinition;
			ColumnDefinition columnDefinition2;
			BoxView boxView;
			CachedImage cachedImage;
			Label label;
			Image image;
			TapGestureRecognizer tapGestureRecognizer;
			Label label2;
			Grid grid = new Grid
			{
				RowSpacing = 0.0,
				Padding = new Thickness(1.0),
				RowDefinitions = 
				{
					(rowDefinition = new RowDefinition
					{
						Height = GridLength.Star
					}), 
					(rowDefinition2 = new RowDefinition
					{
						Height = 40
					})
				}, 
				ColumnDefinitions = 
				{
					(columnDefinition = new ColumnDefinition
					{
						Width = GridLength.Star
					}), 
					(columnDefinition2 = new ColumnDefinition
					{
						Width = GridLength.Star
					})
				}, 
				Children = 
				{
					(boxView = new BoxView
					{
						BackgroundColor = new Color(0.24313725531101227, 0.24313725531101227, 0.24313725531101227, 1.0)
					}), 
					(cachedImage = new CachedImage
					{
						Aspect = Aspect.AspectFill,
						DownsampleToViewSize = true,
						DownsampleWidth = 200.0,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						VerticalOptions = LayoutOptions.FillAndExpand
					}), 
					(label = new Label
					{
						Margin = new Thickness(0.0, 10.0, 0.0, 0.0),
						BackgroundColor = Color.Yellow,
						FontAttributes = new FontAttributesConverter().ConvertFromInvariantString("Bold") as FontAttributes? ?? FontAttributes.None,
						FontFamily = GetFontResource("NormalFont"),
						HorizontalOptions = LayoutOptions.FillAndExpand,
						HorizontalTextAlignment = new TextAlignmentConverter().ConvertFromInvariantString("Center") as TextAlignment? ?? TextAlignment.Start,
						Text = "PREMIUM",
						TextColor = Color.Red,
						VerticalOptions = LayoutOptions.Start,
						FontSize = new OnIdiom<double> { Phone = 12.0, Tablet = 18.0 }
					}), 
					(image = new Image
					{
						Margin = new Thickness(0.0, 10.0, 0.0, 0.0),
						GestureRecognizers = 
						{
							(tapGestureRecognizer = new TapGestureRecognizer())
						},
						ClassId = "popup",
						HeightRequest = 50.0,
						HorizontalOptions = LayoutOptions.EndAndExpand,
						Source = new ImageSourceConverter().ConvertFromInvariantString("more.png") as ImageSource,
						VerticalOptions = LayoutOptions.Start
					}), 
					(label2 = new Label
					{
						FontFamily = GetFontResource("NormalFont"),
						HorizontalOptions = LayoutOptions.FillAndExpand,
						HorizontalTextAlignment = new TextAlignmentConverter().ConvertFromInvariantString("Center") as TextAlignment? ?? TextAlignment.Start,
						LineBreakMode = LineBreakMode.WordWrap,
						Margin = new Thickness(3.0, 0.0),
						TextColor = Color.White,
						VerticalTextAlignment = new TextAlignmentConverter().ConvertFromInvariantString("Center") as TextAlignment? ?? TextAlignment.Start,
						FontSize = new OnIdiom<double> { Phone = 12.0, Tablet = 18.0 }
					})
				}
			};
			// The box fills row 1 across both columns, the same cell as label2. It was added
			// earlier, so it draws underneath the title as its background.
			Grid.SetRow(boxView, 1);
			Grid.SetRowSpan(boxView, 1);
			Grid.SetColumnSpan(boxView, 2);
			// The thumbnail fills row 0 across both columns. The badge and icon are later children
			// in that row, so they draw on top of it.
			Grid.SetRow(cachedImage, 0);
			Grid.SetColumnSpan(cachedImage, 2);
			cachedImage.SetBinding(CachedImage.SourceProperty, "ImageUrl");
			Grid.SetRow(label, 0);
			Grid.SetColumn(label, 0);
			// The badge shows only while IsPpv is true.
			label.SetBinding(VisualElement.IsVisibleProperty, "IsPpv");
			Grid.SetRow(image, 0);
			Grid.SetColumn(image, 1);
			// The "." path binds the parameter to the item itself, so the handler can read the
			// tapped video from the event's Parameter.
			tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
			tapGestureRecognizer.Tapped += ContentPartnersVideoShare_Tapped;
			Grid.SetRow(label2, 1);
			Grid.SetColumnSpan(label2, 2);
			label2.SetBinding(Label.TextProperty, "VideoTitle");
			return grid;
		}

        /// <summary>
        /// Looks up a font family by key, with the page's resources first and the application's
        /// resources second. Returns null when neither has the key or the value is not a string.
        /// </summary>
        private string GetFontResource(string key)
        {
            object value;
            if (!Resources.TryGetValue(key, out value) && Application.Current != null)
                Application.Current.Resources.TryGetValue(key, out value);
            // A platform-specific entry is converted through OnPlatform's implicit string
            // conversion to the value for the running platform.
            if (value is OnPlatform<string> onPlatform)
                return onPlatform;
            return value as string;
        }
    }
}
