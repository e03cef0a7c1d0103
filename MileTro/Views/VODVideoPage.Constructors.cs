using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using MileTro.ViewModels;
using Newtonsoft.Json;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.LatestVersion;
using MileTro.Models;
using MileTro.Services;
using FormsControls.Base;
using FFImageLoading.Forms;

namespace MileTro.Views
{
#if ORIGINAL_DUPLICATE // the class carries this attribute once, in its main piece
    [XamlCompilation(XamlCompilationOptions.Compile)]
#endif
    public partial class VODVideoPage : ContentPage, INotifyPropertyChanged, IAnimationPage
	{
		AuthServices authServices = new AuthServices();
		SfPopupLayout popupLayout = new SfPopupLayout();

		ObservableCollection<NewVideoOnDemandObject> _VODContentCollection = new ObservableCollection<NewVideoOnDemandObject>();
		ObservableCollection<NewVideoOnDemandObject> _vodLatest = new ObservableCollection<NewVideoOnDemandObject>();
		ObservableCollection<NewVideoOnDemandObject> _vodMostWatched = new ObservableCollection<NewVideoOnDemandObject>();
		ObservableCollection<NewVideoOnDemandObject> _vodRecommended = new ObservableCollection<NewVideoOnDemandObject>();

		ObservableCollection<NewVideoOnDemandObject> _vodPilipinasHDObjects = new ObservableCollection<NewVideoOnDemandObject>();
		ObservableCollection<NewVideoOnDemandObject> _vodPilipinasHDLatest = new ObservableCollection<NewVideoOnDemandObject>();
		ObservableCollection<NewVideoOnDemandObject> _vodPilipinasHDMostWatched = new ObservableCollection<NewVideoOnDemandObject>();
		ObservableCollection<NewVideoOnDemandObject> _vodPilipinasHDRecommended = new ObservableCollection<NewVideoOnDemandObject>();

		ObservableCollection<NewVideoOnDemandObject> _vodIslandLivingObjects = new ObservableCollection<NewVideoOnDemandObject>();
		ObservableCollection<NewVideoOnDemandObject> _vodIslandLivingLatest = new ObservableCollection<NewVideoOnDemandObject>();
		ObservableCollection<NewVideoOnDemandObject> _vodIslandLivingMostWatched = new ObservableCollection<NewVideoOnDemandObject>();
		ObservableCollection<NewVideoOnDemandObject> _vodIslandLivingRecommended = new ObservableCollection<NewVideoOnDemandObject>();




		public ObservableCollection<SelectedVideoObject> ContentPartnersVideo { get; set; } = new ObservableCollection<SelectedVideoObject>();

		public ObservableCollection<VideoOnDemandContentPage.VideoOnDemandObject> VideoOnDemandContentList { get; set; } = new ObservableCollection<VideoOnDemandContentPage.VideoOnDemandObject>();
		public double ContentGridViewHeight { get; set; }
		public ObservableCollection<VideoProfile> VideoProfiling { get; set; } = new ObservableCollection<VideoProfile>();
		public ObservableCollection<NewVideoOnDemandObject> SelectedContent { get; set; } = new ObservableCollection<NewVideoOnDemandObject>();
		public ObservableCollection<VODListInfo> SearchViewModel { get; set; } = new ObservableCollection<VODListInfo>();
		public ICommand SeeMoreCommand { get; set; }
		public ICommand CloseGridViewCommand { get; set; }

		public bool SeeMoreIsClicked
		{
			get { return _seeMoreIsClicked; }
			set { _seeMoreIsClicked = value; OnPropertyChanged("SeeMoreIsClicked"); }
		}

		public string MoreOrLessText
		{
			get { return _moreOrLessText; }
			set { _moreOrLessText = value; OnPropertyChanged("MoreOrLessText"); }
		}

		public bool ShowMoreOrLessButton
		{
			get { return _showMoreOrLessButton; }
			set { _showMoreOrLessButton = value; OnPropertyChanged("ShowMoreOrLessButton"); }
		}

		public string DescriptionText
		{
			get { return _descriptionText; }
			set { _descriptionText = value; OnPropertyChanged("DescriptionText"); }
		}

		private async void SeeMoreClicked()
		{


			if (!SeeMoreIsClicked) {

				MoreOrLessButton.Text = "SEE LESS";
				ContentDescription.LineBreakMode = LineBreakMode.WordWrap;
				ContentDescription.MaxLines = -1;
				SeeMoreIsClicked = true;

			} else {

				MoreOrLessButton.Text = "SEE MORE";
				ContentDescription.LineBreakMode = LineBreakMode.TailTruncation;
				ContentDescription.MaxLines = 4;
				SeeMoreIsClicked = false;

			}


		}

		public bool GridButtonIsClicked
		{
			get { return _gridButtonIsClicked; }
			set { _gridButtonIsClicked = value; OnPropertyChanged("GridButtonIsClicked"); }
		}

		public bool GridCloseButtonIsClicked
		{
			get { return _gridCloseButtonIsClicked; }
			set { _gridCloseButtonIsClicked = value; OnPropertyChanged("GridCloseButtonIsClicked"); }
		}

		public ICommand PilipinasHDGridButtonClickedCommand { get; set; }
		public ICommand IslandLivingGridButtonClickedCommand { get; set; }

		private async void PilipinasHDGridButtonClicked()
		{
			VODContentGridView.ItemsSource = VODPilipinasHDObjects;
			VODContentGridView.SelectedItem = VODPilipinasHDObjects.Where(p => p.Permalink == ContentPermalink).FirstOrDefault();
			navigationDrawer.ToggleDrawer();
		}


		public VODVideoPage(string permalink, ObservableCollection<NewVideoOnDemandObject> SelectedVODContent,
							ObservableCollection<NewVideoOnDemandObject> VODContentCollection,
							string contentPartnerName,string contentPartnerPermalink, VODListViewModel viewModel)
		{
			InitializeComponent();
			SeeMoreCommand = new Command(SeeMoreClicked);
			PilipinasHDGridButtonClickedCommand = new Command(PilipinasHDGridButtonClicked);
			IslandLivingGridButtonClickedCommand = new Command(IslandLivingGridButtonClicked);
			CloseGridViewCommand = new Command(CloseGridView);
			SelectedContent = SelectedVODContent;
			BindingContext = this;
			if(VODContentCollection == null) {
				GetVODVideoList("permalink"); VODContentCollection = this.VODContentCollection;
			}						
			try {
				videoViewIsActive = true;
				if (Device.RuntimePlatform == "Android") {
					MessagingCenter.Send(this, "r");
				}
				videoContainter.HeightRequest = Application.Current.MainPage.Width / 1.78;
				VideoContainerForAds.HeightRequest = Application.Current.MainPage.Width / 1.78;
				LoadVideo(permalink);
				ContentPermalink = permalink;
				ContentPartnerName = contentPartnerName;
				NaviBarText.Text = contentPartnerName;
				ContentPartnerPermalink = contentPartnerPermalink;
				ViewModel = new VODListViewModel(contentPartnerPermalink);
				VODPilipinasHDLatest = new ObservableCollection<NewVideoOnDemandObject>(
									   VODContentCollection.Where(VOD =>
									   VOD.Genre.Contains("Cp-pilipinas-hd"))
									   .OrderByDescending(i => i.DateUpload).Take(7));
				VODIslandLivingLatest = new ObservableCollection<NewVideoOnDemandObject>(
									   VODContentCollection.Where(VOD =>
									   VOD.Genre.Contains("Cp-island-living"))
									   .OrderByDescending(i => i.DateUpload).Take(7));

				VODLatest = new ObservableCollection<NewVideoOnDemandObject>((
							VODPilipinasHDLatest.Union(VODIslandLivingLatest))
							.OrderByDescending(i => i.DateUpload));

				//Most Watched
				VODPilipinasHDMostWatched = new ObservableCollection<NewVideoOnDemandObject>(
										    VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-pilipinas-hd"))
											.OrderByDescending(i => i.ViewCount).Take(10));
				VODIslandLivingMostWatched = new ObservableCollection<NewVideoOnDemandObject>(
											 VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-island-living"))
											 .OrderByDescending(i => i.ViewCount).Take(10));

				VODMostWatched = new ObservableCollection<NewVideoOnDemandObject>((
								 VODPilipinasHDMostWatched.Union(VODIslandLivingMostWatched))
								 .OrderByDescending(i => i.ViewCount));
				//Recommended
				VODPilipinasHDRecommended = new ObservableCollection<NewVideoOnDemandObject>(
											VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-pilipinas-hd"))
											.OrderBy(i => i.ViewCount).Take(10));
				VODIslandLivingRecommended = new ObservableCollection<NewVideoOnDemandObject>(
											 VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-island-living"))
											 .OrderBy(i => i.ViewCount).Take(10));

				VODRecommended = new ObservableCollection<NewVideoOnDemandObject>((
								 VODPilipinasHDRecommended.Union(VODIslandLivingRecommended))
								 .OrderBy(i => i.ViewCount));


				VODPilipinasHDObjects = new ObservableCollection<NewVideoOnDemandObject>(
										VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-pilipinas-hd")));

				VODIslandLivingObjects = new ObservableCollection<NewVideoOnDemandObject>(
										 VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-island-living")));
				VODPilipinasHDObjects.Shuffle();
				VODIslandLivingObjects.Shuffle();
				VODPilipinasHDListView.ItemsSource = VODPilipinasHDObjects;
				VODIslandLivingListView.ItemsSource = VODIslandLivingObjects;



				VODLatestListView.SelectedItem = VODLatest.Where(p => p.Permalink == permalink).FirstOrDefault();
				VODMostWatchedListView.SelectedItem = VODMostWatched.Where(p => p.Permalink == permalink).FirstOrDefault();
				VODRecommendedListView.SelectedItem = VODRecommended.Where(p => p.Permalink == permalink).FirstOrDefault();




				VODPilipinasHDListView.SelectedItem = VODPilipinasHDObjects.Where(p => p.Permalink == permalink).FirstOrDefault();
				VODIslandLivingListView.SelectedItem = VODIslandLivingObjects.Where(p => p.Permalink == permalink).FirstOrDefault();

				LoadDefaults();

				IsBusy.IsRunning = false;
				IsBusy.IsVisible = false;
				VideoGrid.IsVisible = true;
				VideoGrid.IsEnabled = true;
			}

			catch (Exception c) {
				showMsg();
			}



		}


		public VODVideoPage(VODVideoPage.SelectedVideoObjectFromSearch selectedVideoObjectFromSearch)
		{
			InitializeComponent();
			SeeMoreCommand = new Command(SeeMoreClicked);
			PilipinasHDGridButtonClickedCommand = new Command(PilipinasHDGridButtonClicked);
			IslandLivingGridButtonClickedCommand = new Command(IslandLivingGridButtonClicked);
			CloseGridViewCommand = new Command(CloseGridView);
			LoadVODFromSearch(selectedVideoObjectFromSearch.Permalink);
			videoViewIsActive = true;
			fromSearch = true;
			videoContainter.HeightRequest = Application.Current.MainPage.Width / 1.78;
			VideoContainerForAds.HeightRequest = Application.Current.MainPage.Width / 1.78;
			ContentPartnerName = selectedVideoObjectFromSearch.VideoTitle;
			ContentPermalink = selectedVideoObjectFromSearch.Permalink;
			var TitleWithoutPrefix = selectedVideoObjectFromSearch.Genre.Replace("Cp-", "");
			NaviBarText.Text = TitleWithoutPrefix.Replace("-", " ").ToUpper();
			ContentPartnerPermalink = selectedVideoObjectFromSearch.Genre;
			ViewModel = new VODListViewModel(ContentPartnerPermalink);
			LoadDefaults();
			BindingContext = this;
		}


		public async Task LoadVODFromSearch(string permalink)
		{
			await GetVODVideoList(permalink);
			await LoadVideo(permalink);
		}


		public void LoadDefaults()
		{
			isUpdated = false;

			GridHeight = 250;
			VODVideoList.IsVisible = true;
			navigationDrawer.DrawerHeight = (float)(Application.Current.MainPage.Height - (Application.Current.MainPage.Width / 1.78) - 56);
			navigationDrawer.DrawerWidth = (float)Application.Current.MainPage.Width;

			ContentGridViewHeight = (float)(videoContainter.Height * 2);
			isPortrait = true;

			UpdateViewLogs();

		}

		public async Task GetMobileBannerStatus()
		{
			try {
				var url = App.apiLink + "/cms/get-emba?i=" + DateTime.Now;
				HttpResponseMessage response = await App.hTTPClient.GetAsync(url);
				if (response.IsSuccessStatusCode) {
					var value = await response.Content.ReadAsStringAsync();
					ObservableCollection<EnableMobileBanner> mobileAdsStatus = JsonConvert.DeserializeObject<ObservableCollection<EnableMobileBanner>>(value);
					string status = mobileAdsStatus[0].emba_status;
					if(status != "") {
						if (int.Parse(status) == 1) {
							mobileBannerAdsEnabled = true;
						} else {
							mobileBannerAdsEnabled = false;
						}
					}
					System.Console.WriteLine(mobileBannerAdsEnabled + " : mobileBannerAdsEnabled");
				}
			}
			catch (Exception ex) { }
		}

	}
}
