using MarcTron.Plugin.Controls;
using FormsControls.Base;
using Xamarin.Forms;
using FFImageLoading.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.TabletView
{
#if ORIGINAL_DUPLICATE // the attribute stands once, in PlayTrailersTabletView.xaml.cs
	[XamlCompilation(XamlCompilationOptions.Compile)]
#endif
	public partial class PlayTrailersTabletView : ContentPage, IAnimationPage
	{
		private Grid LoadVideoItemTemplate()
		{
			var grid = new Grid
			{
				Padding = new Thickness(0),
				RowSpacing = 0
			};
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			var titleBackground = new BoxView
			{
				BackgroundColor = Color.FromRgb(62, 62, 62)
			};
			Grid.SetRow(titleBackground, 1);
			Grid.SetRowSpan(titleBackground, 1);
			Grid.SetColumnSpan(titleBackground, 2);
			grid.Children.Add(titleBackground);

			var thumbnail = new CachedImage
			{
				Aspect = Aspect.Fill,
				DownsampleHeight = 200,
				DownsampleToViewSize = true,
				HeightRequest = 200,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetRow(thumbnail, 0);
			Grid.SetColumnSpan(thumbnail, 2);
			thumbnail.SetBinding(CachedImage.SourceProperty, "ImageUrl");
			grid.Children.Add(thumbnail);

			var premiumLabel = new Label
			{
				Margin = new Thickness(0, 10, 0, 0),
				BackgroundColor = Color.Yellow,
				FontAttributes = FontAttributes.Bold,
				FontFamily = (string)FindStaticResource("NormalFont"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				Text = "PREMIUM",
				TextColor = Color.Red,
				VerticalOptions = LayoutOptions.Start,
				FontSize = new OnIdiom<double> { Phone = 12, Tablet = 13 }
			};
			Grid.SetRow(premiumLabel, 0);
			Grid.SetColumn(premiumLabel, 0);
			premiumLabel.SetBinding(VisualElement.IsVisibleProperty, "IsPpv");
			grid.Children.Add(premiumLabel);

			var moreImage = new Image
			{
				Margin = new Thickness(0, 10, 0, 0),
				ClassId = "popup",
				HeightRequest = 25,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				Source = "more.png",
				VerticalOptions = LayoutOptions.Start
			};
			Grid.SetRow(moreImage, 0);
			Grid.SetColumn(moreImage, 1);
			var moreTap = new TapGestureRecognizer();
			moreTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
			moreTap.Tapped += ContentPartnersVideoShare_Tapped;
			moreImage.GestureRecognizers.Add(moreTap);
			grid.Children.Add(moreImage);

			var titleLabel = new Label
			{
				Margin = new Thickness(3, 0),
				FontAttributes = FontAttributes.Bold,
				FontFamily = (string)FindStaticResource("NormalFont"),
				FontSize = 13,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				LineBreakMode = LineBreakMode.WordWrap,
				TextColor = Color.White,
				VerticalTextAlignment = TextAlignment.Center
			};
			Grid.SetRow(titleLabel, 1);
			Grid.SetColumnSpan(titleLabel, 2);
			titleLabel.SetBinding(Label.TextProperty, "VideoTitle");
			grid.Children.Add(titleLabel);

			return grid;
		}

		private object FindStaticResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out object value))
				return value;
			return Application.Current.Resources[key];
		}
	}
}
