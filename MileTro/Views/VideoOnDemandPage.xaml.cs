/*
 * Builds a video-on-demand page with a banner carousel and a grid of content partner tiles, both
 * filled from hard-coded lists. The constructor loads the XAML and fills both observable
 * collections, then binds them to the carousel and grid controls. Tapping a grid tile pushes a
 * detail page, passing a new object that copies the tapped tile's image address and partner name.
 */
using DLToolkit.Forms.Controls;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CarouselView.FormsPlugin.Abstractions;

namespace MileTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VideoOnDemandPage : ContentPage
    {
        /// <summary>
        /// One carousel banner, made of an image address, a display name and a link. These are
        /// plain auto-properties without change notification, so editing a banner after it is bound
        /// will not refresh the view.
        /// </summary>
        public class CarouselObject
        {
            public string Banner { get; set; }
            public string Name { get; set; }
            public string Link { get; set; }
        }
        /// <summary>
        /// Filled by CarouselInit and bound to the carousel further down. Because the collection is
        /// observable, items added later still show up.
        /// </summary>
        ObservableCollection<CarouselObject> carouselItems = new ObservableCollection<CarouselObject>();

        /// <summary>
        /// Data for one partner tile in the grid. The same type is also handed to the detail page
        /// on tap.
        /// </summary>
        public class VideoOnDemandObject
        {
            public string ImageUrl { get; set; }
            public string ContentPartnerName { get; set; }
        }
        ObservableCollection<VideoOnDemandObject> ContentPartners = new ObservableCollection<VideoOnDemandObject>();
        public VideoOnDemandPage()
        {
            InitializeComponent();
            FlowListView.Init();
            // CarouselInit contains no await, so it runs to completion here. All three banners are
            // therefore present before the collection is bound.
            CarouselInit();

            // The four partner entries repeat three times, which gives twelve tiles. Each one is a
            // separate object.
            ContentPartners.Add(new VideoOnDemandObject { ImageUrl = "https://cdn.example/banner/1537670139_476599679414864234.jpg", ContentPartnerName = "TBN" });
            ContentPartners.Add(new VideoOnDemandObject { ImageUrl = "https://cdn.example/banner/1537670154_901645077620155626.jpg", ContentPartnerName = "SHOP TV" });
            ContentPartners.Add(new VideoOnDemandObject { ImageUrl = "https://cdn.example/banner/1537670212_195023393832789098.jpg", ContentPartnerName = "LIFE TV" });
            ContentPartners.Add(new VideoOnDemandObject { ImageUrl = "https://cdn.example/banner/1537670167_496451247764746730.jpg", ContentPartnerName = "PILIPINAS HD" });
            ContentPartners.Add(new VideoOnDemandObject { ImageUrl = "https://cdn.example/banner/1537670139_476599679414864234.jpg", ContentPartnerName = "TBN" });
            ContentPartners.Add(new VideoOnDemandObject { ImageUrl = "https://cdn.example/banner/1537670154_901645077620155626.jpg", ContentPartnerName = "SHOP TV" });
            ContentPartners.Add(new VideoOnDemandObject { ImageUrl = "https://cdn.example/banner/1537670212_195023393832789098.jpg", ContentPartnerName = "LIFE TV" });
            ContentPartners.Add(new VideoOnDemandObject { ImageUrl = "https://cdn.example/banner/1537670167_496451247764746730.jpg", ContentPartnerName = "PILIPINAS HD" });
            ContentPartners.Add(new VideoOnDemandObject { ImageUrl = "https://cdn.example/banner/1537670139_476599679414864234.jpg", ContentPartnerName = "TBN" });
            ContentPartners.Add(new VideoOnDemandObject { ImageUrl = "https://cdn.example/banner/1537670154_901645077620155626.jpg", ContentPartnerName = "SHOP TV" });
            ContentPartners.Add(new VideoOnDemandObject { ImageUrl = "https://cdn.example/banner/1537670212_195023393832789098.jpg", ContentPartnerName = "LIFE TV" });
            ContentPartners.Add(new VideoOnDemandObject { ImageUrl = "https://cdn.example/banner/1537670167_496451247764746730.jpg", ContentPartnerName = "PILIPINAS HD" });





            ContentPartnersGridView.FlowItemsSource = ContentPartners;
            VODCarouselList.ItemsSource = carouselItems;
            // The handler treats every tapped item as a VideoOnDemandObject. It builds a copy for
            // the detail page instead of passing the grid's own instance.
            ContentPartnersGridView.FlowItemTapped += async (sender, e) => {

                await Navigation.PushAsync(new VideoOnDemandContentPage(new VideoOnDemandObject { ImageUrl = (e.Item as VideoOnDemandObject).ImageUrl, ContentPartnerName = (e.Item as VideoOnDemandObject).ContentPartnerName }));
            };
            // Lets bindings declared in the XAML resolve against this page's members.
            BindingContext = this;
        }

        /// <summary>
        /// Adds the carousel banners. The empty catch discards any exception from these adds, so
        /// construction of the page continues.
        /// </summary>
        public async void CarouselInit()
        {
            try
            {

                // All three banners share one name and one link and differ only by image.
                carouselItems.Add(new CarouselObject { Banner = "https://assets.rappler.com/612F469A6EA84F6BAE882D2B94A4B421/img/42DEB331286F4FE98CFA36D189469397/trophy-wife-20140801-05.jpg", Name = "Trophy Wife", Link = "https://google.com" });
                carouselItems.Add(new CarouselObject { Banner = "https://i.ytimg.com/vi/5vjEtO6cv2Y/maxresdefault.jpg", Name = "Trophy Wife", Link = "https://google.com" });
                carouselItems.Add(new CarouselObject { Banner = "https://photos.example/2012/01/3132806803_3db8193ca6.jpg", Name = "Trophy Wife", Link = "https://google.com" });



            }
            catch (Exception)
            {

            }


        }
    }
}
