/*
 * Builds the cell template for the video list. Each cell is a dark grid: the top row shows a
 * cached thumbnail with a play icon in its lower-right corner, and a 35-unit bottom bar shows the
 * video name on the left and its duration on the right. The views bind to each item's ImageUrl,
 * VideoName and VideoDuration, and both labels get their font from a lookup that checks the page
 * resources before the application resources.
 */
using MileTro.Models;
using MileTro.Models.SerieModel;
using MileTro.Service;
using MileTro.Services.NextApi;
using MileTro.ViewModels;
using MileTro.Views.AdvertisementLayouts;
using MileTro.Views.AppLogin;
using MileTro.Views.MainTabView;
using FFImageLoading.Forms;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.TabletView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class VODListTabletView : ContentPage
	{
		public VODListTabletView ()
		{
			InitializeComponent ();
		}

		private DataTemplate CreateVideoItemTemplate ()
		{
			// The factory runs once per cell, so each cell gets its own grid and views rather than
			// sharing instances.
			return new DataTemplate (() =>
			{
				var barColor = Color.FromHex ("#3E3E3E");

				var grid = new Grid
				{
					BackgroundColor = barColor,
					RowSpacing = 0
				};
				// The star row takes whatever height the 35-unit bottom bar leaves.
				grid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (1, GridUnitType.Star) });
				grid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (35) });

				var thumbnail = new CachedImage
				{
					Aspect = Aspect.Fill,
					DownsampleHeight = 300,
					DownsampleToViewSize = true,
					HeightRequest = 300,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					LoadingDelay = 50,
					VerticalOptions = LayoutOptions.FillAndExpand
				};
				thumbnail.SetBinding (CachedImage.SourceProperty, "ImageUrl");
				Grid.SetRow (thumbnail, 0);
				// Spanning two columns puts the thumbnail under both label columns, so it covers
				// the full cell width.
				Grid.SetColumnSpan (thumbnail, 2);
				grid.Children.Add (thumbnail);

				var playIcon = new Image
				{
					Margin = new Thickness (0, 0, 10, 10),
					Aspect = Aspect.AspectFit,
					HeightRequest = 100,
					HorizontalOptions = LayoutOptions.End,
					Source = ImageSource.FromFile ("play"),
					VerticalOptions = LayoutOptions.End,
					WidthRequest = 100
				};
				// The icon sits in the same row as the thumbnail and is added after it, so it
				// draws on top.
				Grid.SetRow (playIcon, 0);
				Grid.SetColumnSpan (playIcon, 2);
				grid.Children.Add (playIcon);

				var nameLabel = new Label
				{
					BackgroundColor = barColor,
					FontFamily = GetNormalFont (),
					HeightRequest = 20,
					HorizontalTextAlignment = TextAlignment.Start,
					LineBreakMode = LineBreakMode.WordWrap,
					TextColor = Color.White,
					VerticalTextAlignment = TextAlignment.Center,
					FontSize = new OnIdiom<double> { Phone = 13, Tablet = 18 }
				};
				nameLabel.SetBinding (Label.TextProperty, "VideoName");
				Grid.SetRow (nameLabel, 1);
				// Name and duration share row 1, in columns 0 and 1.
				Grid.SetColumn (nameLabel, 0);
				grid.Children.Add (nameLabel);

				var durationLabel = new Label
				{
					BackgroundColor = barColor,
					FontFamily = GetNormalFont (),
					HeightRequest = 20,
					HorizontalTextAlignment = TextAlignment.End,
					LineBreakMode = LineBreakMode.WordWrap,
					TextColor = Color.White,
					VerticalTextAlignment = TextAlignment.Center,
					FontSize = new OnIdiom<double> { Phone = 13, Tablet = 18 }
				};
				durationLabel.SetBinding (Label.TextProperty, "VideoDuration");
				Grid.SetRow (durationLabel, 1);
				Grid.SetColumn (durationLabel, 1);
				grid.Children.Add (durationLabel);

				return new ViewCell { View = grid };
			});
		}

		private string GetNormalFont ()
		{
			object font;
			// Page resources take precedence over application resources, and a value that is not a
			// string yields null.
			if (Resources != null && Resources.TryGetValue ("NormalFont", out font))
				return font as string;
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue ("NormalFont", out font))
				return font as string;
			// Returning null leaves the label's default font in place.
			return null;
		}
	}
}
