/*
 * Fills the tablet trailers view. LoadTitles can first clear three collections on the view model,
 * then loads the menu through IgniteServiceCS, then fills the trailer list and finally the two VOD
 * category rows, one step after another. LoadLandscape binds trailers to TrailerList2 and copies
 * the content-partner button data onto the TabletHomePageViewModel taken from BindingContext.
 * LoadPortrait maps category results into VODPlayerModel items for VODPilipinasHDRow and
 * VODIslandLivingRow. OnTapClose passes taps on to whatever is attached to OnTapCloseEvent.
 */
using MileTro.Views.TabletView;
using FFImageLoading.Transformations;
using System;
using Xamarin.Forms;
using Syncfusion.ListView.XForms;
using CarouselView.FormsPlugin.Abstractions;
using MileTro.Views.PortraitView;
using MileTro.Views;
using FFImageLoading;
using MileTro.Models;
using MileTro.Renderers;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using System.Threading.Tasks;
using MileTro.Views.LandscapeView;
using MileTro.Services;
using System.Net.Http;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Syncfusion.SfPullToRefresh.XForms;

namespace MileTro.Views.TabletView
{
    public partial class TrailersTabletView : ContentView
    {
        DeviceInfoService _deviceInfoService = new DeviceInfoService();
        public TrailersTabletView()
        {
            InitializeComponent();
            // The Task from LoadTitles is not awaited, so the constructor returns while loading
            // goes on, and exceptions from the load are not observed here.
            LoadTitles();
        }
        /// <summary>
        /// This is a public delegate field, not an event; OnTapClose passes the original sender and
        /// args through and does nothing when no handler is attached.
        /// </summary>
        public EventHandler OnTapCloseEvent;
        void OnTapClose(object sender, EventArgs e)
        {
            OnTapCloseEvent?.Invoke(sender, e);
        }

        private async Task LoadTitles(bool refreshContent = false)
        {
            //refresh
            if (refreshContent)
            {
                //reset all titles
                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                    // Runs on the main thread because these collections back bound UI; if
                    // BindingContext is not a TabletHomePageViewModel, viewModel is null and the
                    // first Clear throws.
                    var viewModel = this.BindingContext as TabletHomePageViewModel;
                    viewModel.LiveChannelCollection.Clear();
                    viewModel.PilipinasHDCollection.Clear();
                    viewModel.IslandLivingCollection.Clear();
                });
            }
            var igniteService = new IgniteServiceCS();
            // The menu load finishes before the trailer list starts, and the trailer list finishes
            // before the category rows load.
            await igniteService.LoadMenu();
            await LoadLandscape();
            await LoadPortrait();
        }
        private async Task LoadLandscape()
        {
            try
            {
                if (IsBusy != null)
                    IsBusy.IsVisible = true;

                var trailerList = new ObservableCollection<Trailers>();
                // Results are copied into an ObservableCollection for the list; an exception here
                // is caught below and leaves the previous ItemsSource in place.
                IEnumerable<Trailers> trailersCol = await HomeActivityService._This.GetTrailerVideoList(ApplicationDataConstants._trailersSubFolder);
                foreach (var trailer in trailersCol)
                {
                    trailerList.Add(trailer);
                }         
                var context = this.BindingContext as TabletHomePageViewModel;

                // When the view model hides trailers, one placeholder item with the no-trailers
                // thumbnail is appended, so two fetched trailers become three tiles.
                if (context != null && context.ShowTrailerList == false)
                {
                    trailerList.Add(
                   new Trailers
                   {
                       MainThumb = ApplicationConstants.NoTrailersVideo,
                   });
                }

                TrailerList2.ItemsSource = trailerList;

                if (context != null)
                {
                    context.ButtonName = ApplicationDataConstants._contentPartnerName;
                    context.ButtonUrlLink = ApplicationDataConstants._contentPartnerLink;
                }
            }
            catch(Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex);
            }

            // This sits after the try/catch, so the busy indicator is hidden whether loading
            // succeeded or failed.
            if (IsBusy != null)
                IsBusy.IsVisible = false;
        }

        async Task LoadPortrait()
        {
            //Pilipinas HD
            var vodDataPilipinasHD = new ObservableCollection<VODPlayerModel>();
            // LoadPortrait has no try/catch, so a failing service call propagates up to
            // LoadTitles.
            var vodCategoryPilipinasHD = await HomeActivityService._This.GetPilipinasHDCategoriesDataAsync();

            // An empty result hides the row; the empty collection is still bound below.
            if (vodCategoryPilipinasHD.Count == 0)
            {
                VODPilipinasHDRow.IsVisible = false;
            }               
            else
            {
                VODPilipinasHDRow.IsVisible = true;
                vodDataPilipinasHD.Clear();
                foreach (var vod in vodCategoryPilipinasHD)
                {
                        vodDataPilipinasHD.Add(
                       new VODPlayerModel
                       {
                           groupID = vod.groupId,
                           Name = vod.categoryName,
                           Image = vod.thumb,
                       });
                }
            }

            this.VODPilipinasHDRow.ItemsSource = vodDataPilipinasHD;

            //Island Living
            string groupName = ApplicationDataConstants._cidMindanaoIslandLiving; 
            // Unlike the first row, these items also carry a subgroup, the island flag and the
            // group name constant.
            var vodDataIslandLiving = new ObservableCollection<VODPlayerModel>();
            var vodCategoryIslandLiving = await HomeActivityService._This.GetIslandLivingCategoriesDataAsync();

            if (vodCategoryIslandLiving.Count == 0)
            {
                VODIslandLivingRow.IsVisible = false;
            }
            else
            {
                VODIslandLivingRow.IsVisible = true;
                vodDataIslandLiving.Clear();
                foreach (var vod in vodCategoryIslandLiving)
                {
                        vodDataIslandLiving.Add(
                       new VODPlayerModel
                       {
                           groupID = vod.groupId,
                           subgroupID = vod.subgroupId,
                           Name = vod.categoryName,
                           Image = vod.thumb,
                           IsMindanaoOrIsland = vod.isMindanaoOrIsland,
                           GroupName = groupName,
                       });
                }
            }
            this.VODIslandLivingRow.ItemsSource = vodDataIslandLiving;
        }
    }
}
