/*
 * Plays a single VodStreamingModel in the page's `video` control and lists popular events beside
 * it. Tapping a popular event swaps the model and replays the appearing steps. PopUpPage messages
 * open and close a quality-selection popup. A code-built cell template shows a poster, a premium
 * badge, a share icon and a title, and the share tap opens a trailer link in the browser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FFImageLoading.Forms;
using FormsVideoLibrary;
using MileTro.Converter;
using MileTro.Models;
using MileTro.Views.MobileViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.TabletView
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PlayVODTabletView :ContentPage
	{
		/// <summary>
		/// The model currently bound to the page; a popular-event tap replaces it and then reruns
		/// OnAppearing to rebind and restart the player.
		/// </summary>
		private VodStreamingModel _vod;
		private VodModels _vodModels;
		public PlayVODTabletView (VodStreamingModel vod)
		{
			InitializeComponent ();
			_vod = vod;
			NavigationPage.SetHasNavigationBar(this, false);

			// Take(5) caps the list, but GetPopularEvent returns four entries, so all four are
			// shown.
			PopularEventListView.ItemsSource = GetPopularEvent().Take(5);

			// If the popup is already open, it is closed and opened again rather than left
			// untouched.
			MessagingCenter.Subscribe<PopUpPage>(this, App.StreamingShowQualityMessageKey, (sender) =>
			{
				if (PopupLayoutSelectQuality.IsOpen == true)
					PopupLayoutSelectQuality.IsOpen = false;

				PopupLayoutSelectQuality.IsOpen = true;
			});
			MessagingCenter.Subscribe<PopUpPage>(this, App.StreamingHideQualityMessageKey, (sender) =>
			{
				if (PopupLayoutSelectQuality.IsOpen == true)
					PopupLayoutSelectQuality.IsOpen = false;
			});
		}
		protected override void OnAppearing()
		{
			base.OnAppearing();
			BindingContext = _vod;

			// Any exception from creating VodModels, version tracking or play tracking is
			// swallowed, so LoadCustomPlayer and video.Start still run.
			try
			{
				_vodModels = new VodModels();

				Xamarin.Essentials.VersionTracking.Track();

				// Play tracking is skipped on the first launch of the current build and sent on
				// every later appearance.
				if (!Xamarin.Essentials.VersionTracking.IsFirstLaunchForCurrentBuild)
				{
					_vodModels.VodPlayTrack(_vod.VideoId);
				}
			}
			catch (Exception)
			{
			}

			LoadCustomPlayer();
			video.Start();
		}

		protected override void OnDisappearing()
		{
			// Status is set to Paused before Stop is called on the player.
			this.video.Status = Controller.Status.Paused;
			this.video.Stop();
			base.OnDisappearing();
		}
		private async void ImageButton_Clicked(object sender, EventArgs e)
		{
			try
			{
				await Navigation.PopAsync();
			}
			catch (Exception ex)
			{

				Analytics.TrackError(ex);
			}
		}
		private void Button_OnClicked(object sender, EventArgs e)
		{
			try
			{
				PopupLayoutSelectQuality.IsOpen = true;
			}
			catch (Exception ex)
			{
				Analytics.TrackError(ex);
			}
		}
		public void LoadVideo()
		{
			// Reruns the full appearing sequence: rebinding, play tracking and player reload.
			OnAppearing();
		}

		private VodStreamingModel _lastSelectedPopularEvents;
		private void PopularEventsListView_OnItemTapped(Object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
		{
			try
			{
				if (e.ItemData is VodStreamingModel store)
				{
               (sender as Syncfusion.ListView.XForms.SfListView).SelectedItem = null;

					// A tap on the video that was last tapped is ignored. All four popular entries
					// share VideoId 13, so after the first tap any of them returns here.
					if (this._lastSelectedPopularEvents != null && store.VideoId == _lastSelectedPopularEvents.VideoId)
					{
						return;
					}
					_lastSelectedPopularEvents = store;
					_vod = store;
					OnAppearing();

				}
			}
			catch (Exception exception)
			{
				Analytics.TrackError(exception);
				// If handling the tap throws, the error is reported and IsFree is set to true.
				this.IsFree = true;
			}

		}

		private bool _isFree;

		public bool IsFree
		{
			get
			{
				return _isFree;
			}

			set
			{
				// The setter only stores the field, and the try only reports through Analytics.
				try
				{

					_isFree = value;

				}
				catch (Exception ex)
				{
					Analytics.TrackError(ex);
				}
			}
		}

		private void SfListView_OnLoaded(object sender, EventArgs e)
		{

		}

		private void ContentPartnersVideoShare_Tapped(object sender, EventArgs e)
		{
			try
			{
				// The video comes from the tapped Image's BindingContext. If it is not a
				// VodStreamingModel, the VideoId access throws and the catch reports it. For
				// VideoId 13, the link is App.DefaultHostSite followed by "trailervod/13".
				var instance = (sender as Image) ?? null;
				var concertDetails = instance?.BindingContext as VodStreamingModel ?? null;
               Device.OpenUri(new Uri(String.Concat(App.DefaultHostSite + "trailervod/" + concertDetails.VideoId)));
			}

			catch (Exception ex)
			{
				Analytics.TrackError(ex);
			}
		}

		private DataTemplate CreateVideoItemTemplate()
		{
			return new DataTemplate(() =>
			{
				// The red background and 1-unit padding show as a thin border around the cell.
				var grid = new Grid
				{
					Padding = new Thickness(1),
					BackgroundColor = Color.Red,
					RowSpacing = 0
				};
				// Row 0 takes the remaining height for the poster, the badge and the share icon.
				// Row 1 is fixed at 40 for the title bar, and both columns split the width evenly.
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

				var poster = new CachedImage
				{
					Aspect = Aspect.Fill,
					DownsampleHeight = 200,
					DownsampleToViewSize = true,
					HeightRequest = 200,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand
				};
				poster.SetBinding(CachedImage.SourceProperty, "ImageUrl");
				Grid.SetRow(poster, 0);
				Grid.SetColumnSpan(poster, 2);
				grid.Children.Add(poster);

				var premiumLabel = new Label
				{
					Margin = new Thickness(0, 10, 0, 0),
					BackgroundColor = Color.Yellow,
					FontAttributes = FontAttributes.Bold,
					FontFamily = GetResourceString("NormalFont"),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					HorizontalTextAlignment = TextAlignment.Center,
					Text = "PREMIUM",
					TextColor = Color.Red,
					VerticalOptions = LayoutOptions.Start,
					FontSize = (double)new OnIdiom<double> { Phone = 12, Tablet = 13 }
				};
				// The PREMIUM badge is shown only when the item's IsPpv is true.
				premiumLabel.SetBinding(VisualElement.IsVisibleProperty, "IsPpv");
				Grid.SetRow(premiumLabel, 0);
				Grid.SetColumn(premiumLabel, 0);
				grid.Children.Add(premiumLabel);

				var shareImage = new Image
				{
					Margin = new Thickness(0, 10, 0, 0),
					ClassId = "popup",
					HeightRequest = 25,
					HorizontalOptions = LayoutOptions.EndAndExpand,
					Source = "more.png",
					VerticalOptions = LayoutOptions.Start
				};
				var shareTap = new TapGestureRecognizer();
				// The command parameter is bound to the item itself, while the Tapped handler
				// reads the item from the image's BindingContext.
				shareTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
				shareTap.Tapped += ContentPartnersVideoShare_Tapped;
				shareImage.GestureRecognizers.Add(shareTap);
				Grid.SetRow(shareImage, 0);
				Grid.SetColumn(shareImage, 1);
				grid.Children.Add(shareImage);

				var titleLabel = new Label
				{
					Margin = new Thickness(3, 0),
					FontFamily = GetResourceString("NormalFont"),
					FontSize = 12,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					HorizontalTextAlignment = TextAlignment.Center,
					LineBreakMode = LineBreakMode.WordWrap,
					TextColor = Color.White,
					VerticalTextAlignment = TextAlignment.Center
				};
				titleLabel.SetBinding(Label.TextProperty, "VideoTitle");
				Grid.SetRow(titleLabel, 1);
				Grid.SetColumnSpan(titleLabel, 2);
				grid.Children.Add(titleLabel);

				return grid;
			});
		}

		private string GetResourceString(string key)
		{
			object value;
			// Page resources are checked before application resources. The method returns null
			// when the key is absent or its value is not a string.
			if (Resources != null && Resources.TryGetValue(key, out value))
				return value as string;
			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
				return value as string;
			return null;
		}

		private List<VodStreamingModel> GetPopularEvent()
		{
			// Returns four entries with identical field values. Each has VideoId 13, and CreatedAt
			// is set to the time of the call.
			return new List<VodStreamingModel>()
			{
				new VodStreamingModel()
				{
					CreatedAt = DateTime.Now,
					CreatedBy = "SAMPLE MUSIC",
					VideoDescription = "Sample Song by Sample Music featuring The greatest band in the world",
					Id = 1,
					IsPpv = false,
					VideoId = 13,
					VideoPath = "http://wvod.media.example/vod11/vod13/playlist.m3u8",
					ImageUrl = "https://wvod.media.example/vod11/vod13/poster.jpg",
					VideoTitle = "Sample Song by Sample Music featuring The greatest band in the world"
				},
				new VodStreamingModel()
				{
					CreatedAt = DateTime.Now,
					CreatedBy = "SAMPLE MUSIC",
					VideoDescription = "Sample Song by Sample Music featuring The greatest band in the world",
					Id = 1,
					IsPpv = false,
					VideoId = 13,
					VideoPath = "http://wvod.media.example/vod11/vod13/playlist.m3u8",
					ImageUrl = "https://wvod.media.example/vod11/vod13/poster.jpg",
					VideoTitle = "Sample Song by Sample Music featuring The greatest band in the world"
				},
				new VodStreamingModel()
				{
					CreatedAt = DateTime.Now,
					CreatedBy = "SAMPLE MUSIC",
					VideoDescription = "Sample Song by Sample Music featuring The greatest band in the world",
					Id = 1,
					IsPpv = false,
					VideoId = 13,
					VideoPath = "http://wvod.media.example/vod11/vod13/playlist.m3u8",
					ImageUrl = "https://wvod.media.example/vod11/vod13/poster.jpg",
					VideoTitle = "Sample Song by Sample Music featuring The greatest band in the world"
				},
				new VodStreamingModel()
				{
					CreatedAt = DateTime.Now,
					CreatedBy = "SAMPLE MUSIC",
					VideoDescription = "Sample Song by Sample Music featuring The greatest band in the world",
					Id = 1,
					IsPpv = false,
					VideoId = 13,
					VideoPath = "http://wvod.media.example/vod11/vod13/playlist.m3u8",
					ImageUrl = "https://wvod.media.example/vod11/vod13/poster.jpg",
					VideoTitle = "Sample Song by Sample Music featuring The greatest band in the world"
				},

			};
		}
	}
}
