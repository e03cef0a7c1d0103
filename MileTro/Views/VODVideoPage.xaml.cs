using FormsControls.Base;
using MileTro.Services;
using Syncfusion.XForms.PopupLayout;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using MileTro.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MileTro.Models;
using System.Windows.Input;
using System.ComponentModel;

namespace MileTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VODVideoPage : ContentPage, INotifyPropertyChanged, IAnimationPage
    {
        public IPageAnimation PageAnimation { get; }

        public void OnAnimationStarted(bool isPopAnimation)
        {
        }

        public void OnAnimationFinished(bool isPopAnimation)
        {
        }

        public string video_resolution { get; set; }

        private DRM drm = new DRM();
        private BEAM beam = new BEAM();

        public MileTro.ViewModels.VODListViewModel ViewModel { get; set; }
        private bool noAds;

        ObservableCollection<VODListInfo> vodListInfo;
        public ObservableCollection<VODListInfo> VODListInfo
        {
            get { return vodListInfo; }
            set { vodListInfo = value; }
        }

        public bool isNotPremium { get; set; }
        public bool videoViewIsActive { get; set; }
        public bool isUserPaused { get; set; }
        public int selected_index { get; set; }
        public int selected_list{ get; set; }
        public bool isPortrait { get; set; }
        public bool isUpdated { get; set; }
        public string videoName { get; set; }
#if ORIGINAL_DUPLICATE // declared with their initialisers in VODVideoPage.Constructors
        private AuthServices authServices;
        private SfPopupLayout popupLayout;
#endif
        private double width;
        private double height;
        GridLength grid_height;

        public GridLength GridHeight
        {
            get { return grid_height;}
            set { grid_height = value; }
        }

        public string MovieId { get; set; }
        public string StreamId { get; set; }
        public string VODGATrackingID { get; set; }

        private bool fromSearch;


#if ORIGINAL_DUPLICATE // declared with its initialiser in VODVideoPage.Constructors
        ObservableCollection<NewVideoOnDemandObject> _VODContentCollection;
#endif
        public ObservableCollection<NewVideoOnDemandObject> VODContentCollection
        {
            get { return _VODContentCollection; }

            set
            {
                _VODContentCollection = value;
                OnPropertyChanged("VODContentCollection");
            }

        }

#if ORIGINAL_DUPLICATE // declared with its initialiser in VODVideoPage.Constructors
        ObservableCollection<NewVideoOnDemandObject> _vodLatest;
#endif
        public ObservableCollection<NewVideoOnDemandObject> VODLatest
        {
            get { return _vodLatest; }

            set
            {
                _vodLatest = value;
                OnPropertyChanged("VODLatest");
            }

        }

#if ORIGINAL_DUPLICATE // declared with its initialiser in VODVideoPage.Constructors
        ObservableCollection<NewVideoOnDemandObject> _vodMostWatched;
#endif
        public ObservableCollection<NewVideoOnDemandObject> VODMostWatched
        {
            get { return _vodMostWatched; }

            set
            {
                _vodMostWatched = value;
                OnPropertyChanged("VODMostWatched");
            }

        }

#if ORIGINAL_DUPLICATE // declared with its initialiser in VODVideoPage.Constructors
        ObservableCollection<NewVideoOnDemandObject> _vodRecommended;
#endif
        public ObservableCollection<NewVideoOnDemandObject> VODRecommended
        {
            get { return _vodRecommended; }

            set
            {
                _vodRecommended = value;
                OnPropertyChanged("VODRecommended");
            }

        }

#if ORIGINAL_DUPLICATE // declared with its initialiser in VODVideoPage.Constructors
        ObservableCollection<NewVideoOnDemandObject> _vodPilipinasHDObjects;
#endif

        public ObservableCollection<NewVideoOnDemandObject> VODPilipinasHDObjects
        {
            get { return _vodPilipinasHDObjects; }

            set
            {
                _vodPilipinasHDObjects = value;
                OnPropertyChanged("VODPilipinasHDObjects");
            }
        }


#if ORIGINAL_DUPLICATE // declared with its initialiser in VODVideoPage.Constructors
        ObservableCollection<NewVideoOnDemandObject> _vodPilipinasHDLatest;
#endif
        public ObservableCollection<NewVideoOnDemandObject> VODPilipinasHDLatest
        {
            get { return _vodPilipinasHDLatest; }

            set
            {
                _vodPilipinasHDLatest = value;
                OnPropertyChanged("VODPilipinasHDLatest");
            }

        }

#if ORIGINAL_DUPLICATE // declared with its initialiser in VODVideoPage.Constructors
        ObservableCollection<NewVideoOnDemandObject> _vodPilipinasHDMostWatched;
#endif
        public ObservableCollection<NewVideoOnDemandObject> VODPilipinasHDMostWatched
        {
            get { return _vodPilipinasHDMostWatched; }

            set
            {
                _vodPilipinasHDMostWatched = value;
                OnPropertyChanged("VODPilipinasHDMostWatched");
            }

        }

#if ORIGINAL_DUPLICATE // declared with its initialiser in VODVideoPage.Constructors
        ObservableCollection<NewVideoOnDemandObject> _vodPilipinasHDRecommended;
#endif
        public ObservableCollection<NewVideoOnDemandObject> VODPilipinasHDRecommended
        {
            get { return _vodPilipinasHDRecommended; }

            set
            {
                _vodPilipinasHDRecommended = value;
                OnPropertyChanged("VODPilipinasHDRecommended");
            }

        }

#if ORIGINAL_DUPLICATE // declared with its initialiser in VODVideoPage.Constructors
        ObservableCollection<NewVideoOnDemandObject> _vodIslandLivingObjects;
#endif
        public ObservableCollection<NewVideoOnDemandObject> VODIslandLivingObjects
        {
            get { return _vodIslandLivingObjects; }

            set
            {
                _vodIslandLivingObjects = value;
                OnPropertyChanged("VODIslandLivingObjects");
            }

        }

#if ORIGINAL_DUPLICATE // declared with its initialiser in VODVideoPage.Constructors
        ObservableCollection<NewVideoOnDemandObject> _vodIslandLivingLatest;
#endif
        public ObservableCollection<NewVideoOnDemandObject> VODIslandLivingLatest
        {
            get { return _vodIslandLivingLatest; }

            set
            {
                _vodIslandLivingLatest = value;
                OnPropertyChanged("VODIslandLivingLatest");
            }

        }

#if ORIGINAL_DUPLICATE // declared with its initialiser in VODVideoPage.Constructors
        ObservableCollection<NewVideoOnDemandObject> _vodIslandLivingMostWatched;
#endif
        public ObservableCollection<NewVideoOnDemandObject> VODIslandLivingMostWatched
        {
            get { return _vodIslandLivingMostWatched; }

            set
            {
                _vodIslandLivingMostWatched = value;
                OnPropertyChanged("VODIslandLivingMostWatched");
            }

        }

#if ORIGINAL_DUPLICATE // declared with its initialiser in VODVideoPage.Constructors
        ObservableCollection<NewVideoOnDemandObject> _vodIslandLivingRecommended;
#endif
        public ObservableCollection<NewVideoOnDemandObject> VODIslandLivingRecommended
        {
            get { return _vodIslandLivingRecommended; }

            set
            {
                _vodIslandLivingRecommended = value;
                OnPropertyChanged("VODIslandLivingRecommended");
            }

        }

        public string ContentPartnerName { get; set; }
        public string ContentPartnerPermalink { get; set; }
        public string ContentPermalink { get; set; }


#if ORIGINAL_DUPLICATE // NavTitleProperty stands in VODVideoPage.VideoObjects; these collections stand, with initialisers, in VODVideoPage.Constructors
        public static readonly BindableProperty NavTitleProperty = BindableProperty.Create(nameof(NavTitle), typeof(FormattedString), typeof(VODVideoPage), default(FormattedString), propertyChanged: (bindable, oldValue, newValue) =>
        {
        });

        ObservableCollection<SelectedVideoObject> ContentPartnersVideo;

        ObservableCollection<VideoOnDemandContentPage.VideoOnDemandObject> VideoOnDemandContentList;
        ObservableCollection<VideoProfile> VideoProfiling;
        ObservableCollection<NewVideoOnDemandObject> SelectedContent;
        ObservableCollection<VODListInfo> SearchViewModel;
#endif

        public FormattedString NavTitle
        {
            get { return (FormattedString)GetValue(NavTitleProperty); }
            set { SetValue(NavTitleProperty, value); }
        }

        bool _seeMoreIsClicked;
        string _moreOrLessText;
        bool _showMoreOrLessButton;
        string _descriptionText;

        bool _gridButtonIsClicked;
        bool _gridCloseButtonIsClicked;


        bool sessionOnGoing;


        bool isNewSource;
        bool isNotReadyUpdated;
        bool isPauseUpdated;
        bool mobileBannerAdsEnabled;



        string original_source;


        Report report_data = new Report();

        TimeSpan midRoll;
        TimeSpan postRoll;
        TimeSpan new_time;

        bool midRollShown;
        bool postRollShown;
        bool ads_showing;


        bool ads_shown;

        Stopwatch midRollWatch = new Stopwatch();
        bool midRollStarted;
        int mid_elements_count;
        int element_used_count;
        int random_index;


        bool show_ads_button;
        bool midroll_reset;

        bool showing_preroll_interstitial;




        int PrerollIndex;
        int MidrollIndex;
        int PostrollIndex;
        
        int current_index;
        

        bool PrerollAdIsFinished;

        string video_url;

        bool NoMidroll;
        int secs;
        bool LocalAdIsPlaying;

        ObservableCollection<TestAds> ads_details = new ObservableCollection<TestAds>();

        ObservableCollection<TestAds> PrerollAds = new ObservableCollection<TestAds>();
        ObservableCollection<TestAds> MidrollAds = new ObservableCollection<TestAds>();
        ObservableCollection<TestAds> PostrollAds = new ObservableCollection<TestAds>();

        int INDEX;
        bool ISPPV;
        TimeSpan POSITION;
        string SubsPlan;
        string AlacartePrice;
        List<AlacarteDataStruct> adsList = new List<AlacarteDataStruct>();
        bool androidOpeningLogin;
        bool overlayBlackScreen;

        bool closing;
        bool recordAccumalation;
        bool BrowserIsOpened;
        bool AdLinkIsClicked;
        bool toSubscription;

#if ORIGINAL_DUPLICATE // the same properties stand in VODVideoPage.Constructors
        //for more or less button
        public bool SeeMoreIsClicked
        {
            get { return _seeMoreIsClicked; }
            set
            {
                _seeMoreIsClicked = value;
                OnPropertyChanged("SeeMoreIsClicked");
            }
        }

        public string MoreOrLessText
        {
            get { return _moreOrLessText; }
            set
            {
                _moreOrLessText = value;
                OnPropertyChanged("MoreOrLessText");
            }
        }

        public bool ShowMoreOrLessButton
        {
            get { return _showMoreOrLessButton; }
            set
            {
                _showMoreOrLessButton = value;
                OnPropertyChanged("ShowMoreOrLessButton");
            }
        }

        public string DescriptionText
        {
            get { return _descriptionText; }
            set
            {
                _descriptionText = value;
                OnPropertyChanged("DescriptionText");
            }
        }

        public ICommand PilipinasHDGridButtonClickedCommand
        {
            get; set;
        }

        public ICommand IslandLivingGridButtonClickedCommand
        {
            get; set;
        }
#endif

    }
}
