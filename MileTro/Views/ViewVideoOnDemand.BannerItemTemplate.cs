#pragma warning disable CS0108 // Member hides inherited member; missing new keyword
#pragma warning disable CS0114 // Member hides inherited member; missing override keyword
using Xamarin.Forms;
namespace MileTro.Views
{
#if ORIGINAL_DUPLICATE // the class carries this attribute once, in its main piece
	[global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
#endif
#if ORIGINAL_DUPLICATE // the class carries this attribute once, in its main piece
	[global::Xamarin.Forms.Xaml.XamlFilePath("Views/ViewVideoOnDemand.xaml")]
#endif
	public partial class ViewVideoOnDemand : global::Xamarin.Forms.ContentView
	{
		// Item layout: banner image with the title and a play button in the lower right corner.
		private global::Xamarin.Forms.View CreateBannerItemView()
		{
			var grid = new global::Xamarin.Forms.Grid();

			var banner = new global::FFImageLoading.Forms.CachedImage
			{
				Aspect = global::Xamarin.Forms.Aspect.AspectFill,
				DownsampleHeight = 200d,
				DownsampleToViewSize = true,
				HeightRequest = 200d,
				HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand,
				VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand
			};
			global::Xamarin.Forms.Grid.SetRow(banner, 0);
			banner.SetBinding(global::FFImageLoading.Forms.CachedImage.SourceProperty, "Banner");
			grid.Children.Add(banner);

			var overlay = new global::Xamarin.Forms.StackLayout
			{
				Margin = new global::Xamarin.Forms.Thickness(30d),
				HorizontalOptions = global::Xamarin.Forms.LayoutOptions.EndAndExpand,
				VerticalOptions = global::Xamarin.Forms.LayoutOptions.EndAndExpand
			};
			global::Xamarin.Forms.Grid.SetRow(overlay, 0);

			var title = new global::Xamarin.Forms.Label
			{
				FontFamily = FindStaticResource("BoldFont") as string,
				FontSize = 20d,
				HorizontalOptions = global::Xamarin.Forms.LayoutOptions.EndAndExpand,
				HorizontalTextAlignment = global::Xamarin.Forms.TextAlignment.End,
				TextColor = global::Xamarin.Forms.Color.White
			};
			title.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("title", stringFormat: "{0:F0}"));
			overlay.Children.Add(title);

			var playButton = new global::Xamarin.Forms.Button
			{
				BackgroundColor = new global::Xamarin.Forms.Color(0.843137264251709, 0.11764705926179886, 0.0941176488995552, 1d),
				FontFamily = FindStaticResource("BerlinSans") as string,
				FontSize = 12d,
				HeightRequest = 40d,
				HorizontalOptions = global::Xamarin.Forms.LayoutOptions.EndAndExpand,
				Image = "pb.png",
				Text = "Play",
				TextColor = global::Xamarin.Forms.Color.Black,
				WidthRequest = 85d
			};
			playButton.Clicked += partnerPageLoad;
			playButton.SetBinding(global::Xamarin.Forms.Button.CommandParameterProperty, ".");
			overlay.Children.Add(playButton);

			grid.Children.Add(overlay);
			return grid;
		}

		private object FindStaticResource(string key)
		{
			object value;
			if (Resources != null && Resources.TryGetValue(key, out value))
				return value;
			var application = global::Xamarin.Forms.Application.Current;
			if (application != null && application.Resources != null && application.Resources.TryGetValue(key, out value))
				return value;
			return null;
		}
	}
}
