/*
 * Builds, in code, the tile that shows one content partner video. It is a two-column grid: the
 * upper row holds a thumbnail with a premium badge on the left and a "more" icon on the right, and
 * a fixed lower row shows the title on a dark strip. Every changing value comes from bindings to
 * the tile's BindingContext (ImageUrl, IsPpv, VideoTitle), so the same tile displays whichever
 * item is set as that context. Fonts are resolved through GetNormalFont, which looks in the page's
 * resources before the application's.
 */
using System.Net.Http;
using Acr.UserDialogs;
using MileTro.Helpers.BusinessLogic;
using MileTro.Helpers.DependencyServices;
using MileTro.Models;
using MileTro.Services;
using MileTro.ViewModels;

using FormsControls.Base;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Auth;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using MileTro.Helpers.Controls;
using System.Net.Http.Json;
using Xamarin.CommunityToolkit.Extensions;

using Syncfusion.ListView.XForms;

using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.CommunityToolkit.Animations;
using MonkeyCache.SQLite;
using Plugin.InAppBilling;
using MileTro.Helpers.SubscriptionService;
using MileTro.Helpers.APIService;
using Xamarin.Google.UserMessagingPlatform;
using Xamarin.Google.UserMessagingPlatform.Client;
using Plugin.LatestVersion;
using MarcTron.Plugin.Controls;
using Syncfusion.SfPullToRefresh.XForms;
using FFImageLoading;
using Syncfusion.SfRating.XForms;
using Syncfusion.XForms.PopupLayout;
using MileTro.Helpers.DataBaseService;
using MileTro.Helpers.SettingsService;
using Syncfusion.XForms.TabView;
using Xamarin.CommunityToolkit.UI.Behaviors;
using Microsoft.SqlServer.Server;

namespace MileTro.Views.TabletView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlayVODTabletView : ContentPage, IAnimationPage 
    {

        /// <summary>
        /// Returns a new grid on each call with no BindingContext of its own; it shows data only
        /// after an item is assigned to it. Children sharing a cell are drawn in the order added,
        /// so the badge and icon, added after the thumbnail, appear on top of it.
        /// </summary>
        private Grid CreateContentPartnersVideoItem()
        {
            var grid = new Grid
            {
                Padding = new Thickness(1),
                RowSpacing = 0
            };
            // Row 0 takes all height left after the 40-unit title row. The two star columns split
            // the width equally, giving the badge and the icon half of the top row each.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var titleBackground = new BoxView
            {
                BackgroundColor = Color.FromRgb(62, 62, 62)
            };
            // Spanning both columns lets the dark strip cover the full width behind the title
            // label, which is added later and so draws over it.
            Grid.SetRow(titleBackground, 1);
            Grid.SetRowSpan(titleBackground, 1);
            Grid.SetColumnSpan(titleBackground, 2);
            grid.Children.Add(titleBackground);

            // DownsampleToViewSize with DownsampleHeight 200 decodes the image near the tile's
            // size rather than at full resolution. Aspect.Fill stretches it to the cell, so its
            // proportions can change.
            var thumbnail = new CachedImage
            {
                Aspect = Aspect.Fill,
                DownsampleHeight = 200,
                DownsampleToViewSize = true,
                HeightRequest = 200,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            thumbnail.SetBinding(CachedImage.SourceProperty, "ImageUrl");
            Grid.SetRow(thumbnail, 0);
            Grid.SetColumnSpan(thumbnail, 2);
            grid.Children.Add(thumbnail);

            var premiumLabel = new Label
            {
                Margin = new Thickness(0, 10, 0, 0),
                BackgroundColor = Color.Yellow,
                FontAttributes = FontAttributes.Bold,
                FontFamily = GetNormalFont(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "PREMIUM",
                TextColor = Color.Red,
                VerticalOptions = LayoutOptions.Start,
                FontSize = new OnIdiom<double> { Phone = 12, Tablet = 13 }
            };
            // The badge is visible only while the bound item's IsPpv is true; otherwise the
            // thumbnail's top-left shows through.
            premiumLabel.SetBinding(IsVisibleProperty, "IsPpv");
            Grid.SetRow(premiumLabel, 0);
            Grid.SetColumn(premiumLabel, 0);
            grid.Children.Add(premiumLabel);

            var moreImage = new Image
            {
                Margin = new Thickness(0, 10, 0, 0),
                ClassId = "popup",
                HeightRequest = 25,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = ImageSource.FromFile("more.png"),
                VerticalOptions = LayoutOptions.Start
            };
            var shareTap = new TapGestureRecognizer();
            // The "." path binds the whole current item as the CommandParameter, so
            // ContentPartnersVideoShare_Tapped receives that item through the tap event's
            // Parameter.
            shareTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            shareTap.Tapped += ContentPartnersVideoShare_Tapped;
            moreImage.GestureRecognizers.Add(shareTap);
            Grid.SetRow(moreImage, 0);
            Grid.SetColumn(moreImage, 1);
            grid.Children.Add(moreImage);

            var titleLabel = new Label
            {
                Margin = new Thickness(3, 0),
                FontFamily = GetNormalFont(),
                FontSize = 12,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center
            };
            // WordWrap lets long titles break across lines, but they still have to fit in the
            // fixed 40-unit row.
            titleLabel.SetBinding(Label.TextProperty, "VideoTitle");
            Grid.SetRow(titleLabel, 1);
            Grid.SetColumnSpan(titleLabel, 2);
            grid.Children.Add(titleLabel);

            return grid;
        }

        /// <summary>
        /// Checks the page's own Resources first. If the key is absent there, it reads the
        /// application dictionary, whose indexer throws if "NormalFont" is missing. A non-string
        /// value makes either cast throw.
        /// </summary>
        private string GetNormalFont()
        {
            if (Resources != null && Resources.TryGetValue("NormalFont", out var pageFont))
                return (string)pageFont;
            return (string)Application.Current.Resources["NormalFont"];
        }

    }
}
