/*
 * Builds, in code, the visual tile for one video in the page's video grids. LoadDataTemplate
 * creates a two-row Grid: a cached poster image on top, and a dark title bar with the video title
 * underneath. Over the poster sit a "PREMIUM" badge and a "more" icon. The controls bind to
 * ImageUrl, IsPpv and VideoTitle on the item, which match the VideoOnDemandObject entries the page
 * builds. Tapping the icon calls the owning page's ContentPartnersVideoShare_Tapped with the
 * tapped item.
 */
using System.Net.NetworkInformation;
using FFImageLoading.Forms;
using Xamarin.Forms;
using FormsControls.Base;
using MileTro.Services;
using Syncfusion.SfNavigationDrawer.XForms;
using Plugin.Connectivity;
using Syncfusion.ListView.XForms;
using Xamarin.Essentials;
using Plugin.InAppBilling;
using Xamarin.Auth;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.TabletView
{
    public partial class VODListTabletView : ContentPage
    {
		#region Templates
		private sealed partial class VideoItemTemplateLoader
		{
			/// <summary>
			/// Returns a new Grid on each call. root must be set first, because this method reads
			/// root.Resources and wires a tap handler on root.
			/// </summary>
			internal object LoadDataTemplate()
			{
				// A "NormalFont" resource on the page wins. Otherwise the application-level
				// dictionary is indexed directly, with no further fallback.
				string normalFont = (string)(root.Resources.TryGetValue("NormalFont", out var font)
					? font
					: Application.Current.Resources["NormalFont"]);

				var grid = new Grid
				{
					Padding = new Thickness(1d),
					RowSpacing = 0d
				};
				// Row 0 takes whatever height the tile has left and row 1 is fixed at 40 units for
				// the title. The two equal star columns let the badge and the icon sit side by
				// side over the image.
				grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40d) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

				var titleBackground = new BoxView
				{
					BackgroundColor = Color.FromRgb(0x3E, 0x3E, 0x3E)
				};
				// The background is added before the title label so that the label, added later,
				// draws on top of it.
				Grid.SetRow(titleBackground, 1);
				Grid.SetRowSpan(titleBackground, 1);
				Grid.SetColumnSpan(titleBackground, 2);
				grid.Children.Add(titleBackground);

				// Added after the background but before the badge and icon, so both of them
				// overlay the poster.
				var videoImage = new CachedImage
				{
					Aspect = Aspect.AspectFill,
					DownsampleToViewSize = true,
					DownsampleWidth = 200d,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand
				};
				Grid.SetRow(videoImage, 0);
				Grid.SetColumnSpan(videoImage, 2);
				videoImage.SetBinding(CachedImage.SourceProperty, new Binding("ImageUrl"));
				grid.Children.Add(videoImage);

				var premiumLabel = new Label
				{
					Margin = new Thickness(0d, 10d, 0d, 0d),
					BackgroundColor = Color.Yellow,
					FontAttributes = FontAttributes.Bold,
					FontFamily = normalFont,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					HorizontalTextAlignment = TextAlignment.Center,
					Text = "PREMIUM",
					TextColor = Color.Red,
					VerticalOptions = LayoutOptions.Start,
					FontSize = new OnIdiom<double> { Phone = 12d, Tablet = 18d }
				};
				Grid.SetRow(premiumLabel, 0);
				Grid.SetColumn(premiumLabel, 0);
				// The badge shows only for items whose IsPpv is true.
				premiumLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPpv"));
				grid.Children.Add(premiumLabel);

				var moreImage = new Image
				{
					Margin = new Thickness(0d, 10d, 0d, 0d),
					ClassId = "popup",
					HeightRequest = 50d,
					HorizontalOptions = LayoutOptions.EndAndExpand,
					Source = ImageSource.FromFile("more.png"),
					VerticalOptions = LayoutOptions.Start
				};
				Grid.SetRow(moreImage, 0);
				Grid.SetColumn(moreImage, 1);
				var moreTap = new TapGestureRecognizer();
				// Binding "." makes the whole bound item the CommandParameter, so the handler
				// knows which video's icon was tapped.
				moreTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
				moreTap.Tapped += root.ContentPartnersVideoShare_Tapped;
				moreImage.GestureRecognizers.Add(moreTap);
				grid.Children.Add(moreImage);

				var titleLabel = new Label
				{
					Margin = new Thickness(3d, 0d),
					FontFamily = normalFont,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					HorizontalTextAlignment = TextAlignment.Center,
					LineBreakMode = LineBreakMode.WordWrap,
					TextColor = Color.White,
					VerticalTextAlignment = TextAlignment.Center,
					FontSize = new OnIdiom<double> { Phone = 12d, Tablet = 18d }
				};
				Grid.SetRow(titleLabel, 1);
				Grid.SetColumnSpan(titleLabel, 2);
				titleLabel.SetBinding(Label.TextProperty, new Binding("VideoTitle"));
				grid.Children.Add(titleLabel);

				return grid;
			}
		}

		private sealed partial class VideoItemTemplateLoader
		{
			internal object[] parentValues;
			/// <summary>
			/// The page whose resources and tap handler the template uses; it must be assigned
			/// before LoadDataTemplate runs.
			/// </summary>
			internal VODListTabletView root;
		}
		#endregion
	}
}
