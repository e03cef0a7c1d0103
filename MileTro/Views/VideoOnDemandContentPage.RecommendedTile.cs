using MileTro.ViewModels;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views
{
    public partial class VideoOnDemandContentPage : ContentPage
    {
        private DataTemplate LoadDataTemplate()
        {
            return new DataTemplate(() =>
            {
                Grid gridContent = new Grid
                {
                    Padding = (Device.RuntimePlatform == "UWP") ? 1 : (Thickness)0.8,
                    RowSpacing = 0
                };

                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += GridContent_Tapped;
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                tapGestureRecognizer.ClassId = "3";
                gridContent.GestureRecognizers.Add(tapGestureRecognizer);

                //Rows.
                gridContent.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
                gridContent.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("40") });

                //Column 1.
                gridContent.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });

                //Column 2.
                gridContent.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });

                BoxView transHeaderMenu = new BoxView
                {
                    Margin = new Thickness(0, 0, 0, 0)
                };

                transHeaderMenu.SetValue(Grid.RowProperty, 1);
                transHeaderMenu.SetValue(Grid.ColumnProperty, 0);
                transHeaderMenu.SetValue(Grid.RowSpanProperty, 1);
                transHeaderMenu.SetValue(Grid.ColumnSpanProperty, 2);
                transHeaderMenu.SetValue(BoxView.BackgroundColorProperty, Color.FromHex("#3E3E3E"));
                gridContent.Children.Add(transHeaderMenu);
                CachedImage imgContent = new CachedImage
                {
                };

                imgContent.SetValue(Grid.RowProperty, 0);
                imgContent.SetValue(Grid.ColumnSpanProperty, 2);
                imgContent.SetBinding(CachedImage.SourceProperty, "ImageUrl");
                imgContent.SetValue(CachedImage.AspectProperty, Aspect.AspectFill);
                imgContent.SetValue(CachedImage.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
                imgContent.SetValue(CachedImage.VerticalOptionsProperty, LayoutOptions.FillAndExpand);
                imgContent.SetValue(CachedImage.DownsampleToViewSizeProperty, true);
                imgContent.SetValue(CachedImage.DownsampleWidthProperty, 200.00);

                gridContent.Children.Add(imgContent);

                Label premiumTag = new Label { };

                premiumTag.SetBinding(Grid.IsVisibleProperty,"IsPpv");
                premiumTag.FontFamily = (string)Application.Current.Resources["NormalFont"];
                premiumTag.TextColor = Color.Red;
                premiumTag.SetValue(Grid.RowProperty, 0);
                premiumTag.SetValue(Grid.ColumnProperty, 0);
                premiumTag.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);
                premiumTag.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
                premiumTag.SetValue(Label.TextProperty, "PREMIUM");
                premiumTag.SetValue(Label.MarginProperty, new Thickness(0.0, 10.0, 0.0, 0.0));
                premiumTag.SetValue(Label.BackgroundColorProperty, Color.Yellow);
                premiumTag.SetValue(Label.FontAttributesProperty, FontAttributes.Bold);
                premiumTag.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Center);
                premiumTag.SetValue(Label.FontSizeProperty, Device.RuntimePlatform == "iOS" ? 12.0 : 20.0);
                gridContent.Children.Add(premiumTag);

                Image drpDwnVODIoptions = new Image
                {
                    Source = "more.png"
                };

                drpDwnVODIoptions.SetValue(Grid.ColumnProperty, 1);
                drpDwnVODIoptions.SetValue(Grid.RowProperty, 0);
                drpDwnVODIoptions.ClassId = "popup";
                drpDwnVODIoptions.SetValue(Image.HeightRequestProperty, 25.00);
                drpDwnVODIoptions.SetValue(Image.VerticalOptionsProperty, LayoutOptions.Start);
                drpDwnVODIoptions.SetValue(Image.HorizontalOptionsProperty, LayoutOptions.EndAndExpand);
                drpDwnVODIoptions.SetValue(Image.MarginProperty, new Thickness(0.0, 10.0, 0.0, 0.0));

                TapGestureRecognizer tapGestureContentPartnersVideoShare = new TapGestureRecognizer();
                tapGestureContentPartnersVideoShare.Tapped += ContentPartnersVideoShare_Tapped;
                tapGestureContentPartnersVideoShare.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                drpDwnVODIoptions.GestureRecognizers.Add(tapGestureContentPartnersVideoShare);

                gridContent.Children.Add(drpDwnVODIoptions);

                Label txtContentTitle = new Label
                {
#if OTHER_PROGRAM // another program's font helper; the size is set below
                    FontSize = FontHelper.GetFontSizeForLandSubHeadingTitle()
#endif
                };

                txtContentTitle.SetValue(Grid.ColumnSpanProperty, 2);
                txtContentTitle.SetValue(Grid.RowProperty, 1);
                txtContentTitle.SetValue(Label.LineBreakModeProperty, LineBreakMode.WordWrap);
#if OTHER_PROGRAM // another program's font helper; the size is set below
                txtContentTitle.SetValue(Label.FontSizeProperty, FontHelper.GetFontSizeForSmallTitle());
#endif
                txtContentTitle.SetValue(Label.TextColorProperty, Color.White);
                txtContentTitle.SetBinding(Label.TextProperty, "VideoTitle");
                txtContentTitle.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Center);
                txtContentTitle.SetValue(Label.VerticalTextAlignmentProperty, TextAlignment.Center);
#if OTHER_PROGRAM // another program's screen helpers
                txtContentTitle.SetValue(WidthRequestProperty, GlobalFunctions.GetPercentageHeight(480, quabezaConstants.screenHeight));
#endif
                txtContentTitle.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
                txtContentTitle.FontFamily = (string)Application.Current.Resources["NormalFont"];
                txtContentTitle.SetValue(Label.MarginProperty, new Thickness(3.0, 0.0));
                txtContentTitle.FontSize= Device.RuntimePlatform == "iOS" ? 12.0 : 20.0;

                gridContent.Children.Add(txtContentTitle);
                return gridContent;
            });
        }
    }
}
