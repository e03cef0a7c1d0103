/*
 * Shows live channels as a vertical set of tappable banner images. The constructor fills a
 * collection with four channel entries, then builds one cached image per entry in the
 * ChannelListView layout and routes each image's tap to OnSelectedChannel with its own entry. The
 * login and signup handlers open account pages on the master-detail app's detail navigation stack.
 */
using FFImageLoading.Forms;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LiveTvPage : ContentPage {
		/// <summary>
		/// Images are built from this collection once, in the constructor, so entries added later
		/// get no image.
		/// </summary>
		System.Collections.ObjectModel.ObservableCollection<LiveNowObject> liveChannels = new System.Collections.ObjectModel.ObservableCollection<LiveNowObject> ();

		public LiveTvPage () {
			InitializeComponent ();

			liveChannels.Add (new LiveNowObject {
				ImageUrl = "https://cdn.example/banner/1537670139_476599679414864234.jpg",
				LiveChannelName = "TBN"
			});
			liveChannels.Add (new LiveNowObject {
				ImageUrl = "https://cdn.example/banner/1537670154_901645077620155626.jpg",
				LiveChannelName = "SHOP TV"
			});
			liveChannels.Add (new LiveNowObject {
				ImageUrl = "https://cdn.example/banner/1537670212_195023393832789098.jpg",
				LiveChannelName = "LIFE TV"
			});
			liveChannels.Add (new LiveNowObject {
				ImageUrl = "https://cdn.example/banner/1537670167_496451247764746730.jpg",
				LiveChannelName = "PILIPINAS HD"
			});

			foreach (LiveNowObject channel in liveChannels) {

				// The image decodes at its view size and keeps the whole banner visible, showing
				// the placeholder while it loads.
				CachedImage image = new CachedImage {
					HeightRequest = 200,
					Source = channel.ImageUrl,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					DownsampleToViewSize = true,
					LoadingPlaceholder = "spin.gif",
					Aspect = Aspect.AspectFit,
					LoadingDelay = 50
				};

				ChannelListView.Children.Add (image);
				var tapGestureRecognizer = new TapGestureRecognizer ();
				// Each iteration captures its own foreach variable, so a tapped image passes its
				// own channel.
				tapGestureRecognizer.Tapped += async (s, e) => {
					OnSelectedChannel (channel);
				};
				image.GestureRecognizers.Add (tapGestureRecognizer);
			}

			// Bindings in the XAML resolve against this page's members.
			BindingContext = this;
		}


		public class LiveNowObject {
			public string ImageUrl { get; set; }
			public string LiveChannelName { get; set; }
			public string VideoUrl { get; internal set; }
		}

		public async void OnSelectedChannel (LiveNowObject channel) {

		}

		async void Login_Pressed (System.Object sender, System.EventArgs e) {
			// The page is pushed on the detail page's stack, so going back returns here.
			await App.MasterDetail.Detail.Navigation.PushAsync (new Account.Login ());
		}

		async void Login_Clicked (System.Object sender, System.EventArgs e) {

		}

		async void Signup_Pressed (System.Object sender, System.EventArgs e) {
			await App.MasterDetail.Detail.Navigation.PushAsync (new Account.Signup ());
		}

		async void Signup_Clicked (System.Object sender, System.EventArgs e) {

		}
	}
}
