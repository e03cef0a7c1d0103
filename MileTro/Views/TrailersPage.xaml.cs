/*
 * Shows a grid of trailer entries built from a fixed list and opens a detail page for whichever
 * entry is tapped. The constructor fills an observable collection and hands it to the flow list
 * view as its item source. It then wires a tap handler that pushes a new page onto the navigation
 * stack of the app's master-detail Detail page. TrailersObject holds each entry's image address,
 * title and duration text.
 */
using System;
using System.Collections.ObjectModel;
using Syncfusion.SfPullToRefresh.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DLToolkit.Forms.Controls;

namespace MileTro.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TrailersPage : ContentPage
	{
		/// <summary>
		/// Backing list for the grid; because it is observable, items added after it becomes the
		/// source would appear without reassigning it.
		/// </summary>
		ObservableCollection<TrailersObject> ContentPartners = new ObservableCollection<TrailersObject>();

		public TrailersPage ()
		{
			InitializeComponent ();

			// The toolkit's FlowListView.Init runs before the grid is bound to any items.
			FlowListView.Init();

			// Twelve entries are added; the last six repeat the first six in the same order, so
			// each title appears twice in the grid.
			ContentPartners.Add (new TrailersObject { ImageUrl = "https://assets.rappler.com/612F469A6EA84F6BAE882D2B94A4B421/img/42DEB331286F4FE98CFA36D189469397/trophy-wife-20140801-05.jpg", VideoName="Trophy Wife", VideoDuration = "01:50" }); 
			ContentPartners.Add (new TrailersObject { ImageUrl = "https://photos.example/2012/01/3132806803_3db8193ca6.jpg", VideoName="Baler", VideoDuration = "03:23" }); 
			ContentPartners.Add (new TrailersObject { ImageUrl = "https://i.ytimg.com/vi/5vjEtO6cv2Y/maxresdefault.jpg", VideoName="Your Place or Mine", VideoDuration = "01:48" }); 
			ContentPartners.Add (new TrailersObject { ImageUrl = "http://pilipinashd.com/media-files/__fcmedia/mediaman/s_storya-ng-bayan-paete-the-philippines-as-a-masterpiece-tn.jpg", VideoName="Storya Paete", VideoDuration = "02:35" }); 
			ContentPartners.Add (new TrailersObject { ImageUrl = "https://575717b777ff8d928c6b-704c46a8034042e4fc898baf7b3e75d9.ssl.cf1.rackcdn.com/19513748_art--food-trip-in-angono_4529c6cd_m.jpg", VideoName="Guhit Angono", VideoDuration = "01:24" }); 
			ContentPartners.Add (new TrailersObject { ImageUrl = "http://travelblog.example/wp-content/uploads/2008/03/a-algodones2.jpg", VideoName="San Carlos", VideoDuration = "01:50" }); 
			ContentPartners.Add (new TrailersObject { ImageUrl = "https://assets.rappler.com/612F469A6EA84F6BAE882D2B94A4B421/img/42DEB331286F4FE98CFA36D189469397/trophy-wife-20140801-05.jpg", VideoName="Trophy Wife", VideoDuration = "01:50" }); 
			ContentPartners.Add (new TrailersObject { ImageUrl = "https://photos.example/2012/01/3132806803_3db8193ca6.jpg", VideoName="Baler", VideoDuration = "03:23" }); 
			ContentPartners.Add (new TrailersObject { ImageUrl = "https://i.ytimg.com/vi/5vjEtO6cv2Y/maxresdefault.jpg", VideoName="Your Place or Mine", VideoDuration = "01:48" }); 
			ContentPartners.Add (new TrailersObject { ImageUrl = "http://pilipinashd.com/media-files/__fcmedia/mediaman/s_storya-ng-bayan-paete-the-philippines-as-a-masterpiece-tn.jpg", VideoName="Storya Paete", VideoDuration = "02:35" }); 
			ContentPartners.Add (new TrailersObject { ImageUrl = "https://575717b777ff8d928c6b-704c46a8034042e4fc898baf7b3e75d9.ssl.cf1.rackcdn.com/19513748_art--food-trip-in-angono_4529c6cd_m.jpg", VideoName="Guhit Angono", VideoDuration = "01:24" }); 
			ContentPartners.Add (new TrailersObject { ImageUrl = "http://travelblog.example/wp-content/uploads/2008/03/a-algodones2.jpg", VideoName="San Carlos", VideoDuration = "01:50" }); 


			// The source is assigned only after all adds, so the grid receives the complete list
			// at once.
			ContentPartnersGridView.FlowItemsSource = ContentPartners;
			ContentPartnersGridView.FlowItemTapped += async (s,e) =>
			{
				// The tapped item's values are copied into a new TrailersObject, so the detail
				// page gets its own instance; if e.Item is not a TrailersObject, each cast yields
				// null and the property read throws.
				await App.MasterDetail.Detail.Navigation.PushAsync (new TrailersContentPage (new TrailersObject{
					ImageUrl = (e.Item as TrailersObject).ImageUrl,
					VideoName = (e.Item as TrailersObject).VideoName,
					VideoDuration = (e.Item as TrailersObject).VideoDuration
				}));
			};

			// Binding against the page itself lets XAML bindings resolve to the page's own
			// members.
			this.BindingContext = this;
		}

	/// <summary>
	/// Nested inside TrailersPage; all three values are strings, so a duration stays display text
	/// such as "01:50" rather than a parsed time.
	/// </summary>
	public class TrailersObject
	{
		public string ImageUrl { get; set; }
		public string VideoName { get; set; }
		public string VideoDuration { get; set; }
	}
	}
}
