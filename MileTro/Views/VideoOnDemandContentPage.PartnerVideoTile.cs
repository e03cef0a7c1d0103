using System;
using System.Diagnostics;
using MileTro.ViewModels;
using MileTro.Services;
using MileTro.Models;
using Plugin.InAppBilling;
using Xamarin.Essentials;
using Xamarin.Auth;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FormsControls.Base;
using Plugin.Connectivity;
using FFImageLoading.Forms;

namespace MileTro.Views
{
#if ORIGINAL_DUPLICATE // the class carries this attribute once, in its main piece
    [XamlCompilation(XamlCompilationOptions.Compile)]
#endif
    public partial class VideoOnDemandContentPage : ContentPage
    {
#if OTHER_PROGRAM // belongs to another program (VideoOnDemandContentModel, BTTUtils, VideoDemandModel)
        public VideoOnDemandContentPage()
        {
            InitializeComponent();
            
           
            Appearing += (s, a) => {
                    ViewModel = new VideoOnDemandContentModel();
                    BindingContext = this;

                
            };

            Disappearing+= (s,a) =>{
                Debug.WriteLine("DEmand Page appealiar --------" + 2);
              
             };
                ContentVideoDemand.ItemSelected += async (sender, e) => {

                    try
                    {
                    
                        if(CrossConnectivity.Current.IsConnected)
                        {
                            ViewModel.IsBusy = true;
                         
                            await BTTUtils.LogUserActivity("DemandVideoPage", "VideoOnDemondPlaying", "" + ((VideoDemandModel)e.SelectedItem).VideoIDValue + "=" + ((VideoDemandModel)e.SelectedItem).Title);
          
                           
                            
                             InitMediaPreparePage.VideoId = ((VideoDemandModel)e.SelectedItem).VideoIDValue; 
                            
                             await BTTUtils.PushPageAsync("InitMediaPreparePage", null, false);
                             ViewModel.IsBusy = false;
                        }
                        else
                        {
                            await BTTUtils.DisplayAlert("Connection Error", "An internet connection is required", "OK");
                           
                        }
                    }catch(Exception ex)
                    {
                     ViewModel.IsBusy = false;
                     await  BTTUtils.LogUserActivity("DemandVideoPage", "VideoOnDemondPlayingError", "" + ex.Message);
                    }
                          
                               
                            };

                
        }

#endif
        private DataTemplate CreateVideoItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var itemGrid = new Grid
                {
                    Padding = new Thickness(1),
                    RowSpacing = 0
                };

                var gridTap = new TapGestureRecognizer { ClassId = "1" };
                gridTap.Tapped += GridContent_Tapped;
                gridTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                itemGrid.GestureRecognizers.Add(gridTap);

                itemGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                itemGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var titleBackground = new BoxView { BackgroundColor = Color.FromHex("#3E3E3E") };
                Grid.SetRow(titleBackground, 1);
                Grid.SetRowSpan(titleBackground, 1);
                Grid.SetColumnSpan(titleBackground, 2);
                itemGrid.Children.Add(titleBackground);

                var thumbnail = new CachedImage
                {
                    Aspect = Aspect.Fill,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    DownsampleToViewSize = true,
                    DownsampleWidth = 200d
                };
                Grid.SetRow(thumbnail, 0);
                Grid.SetColumnSpan(thumbnail, 2);
                thumbnail.SetBinding(CachedImage.SourceProperty, "ImageUrl");
                itemGrid.Children.Add(thumbnail);

                var premiumLabel = new Label
                {
                    FontFamily = GetNormalFont(),
                    TextColor = Color.Red,
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Text = "PREMIUM",
                    Margin = new Thickness(0, 10, 0, 0),
                    BackgroundColor = Color.Yellow,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = new OnIdiom<double> { Phone = 12d, Tablet = 20d }
                };
                premiumLabel.SetBinding(IsVisibleProperty, "IsPpv");
                Grid.SetRow(premiumLabel, 0);
                Grid.SetColumn(premiumLabel, 0);
                itemGrid.Children.Add(premiumLabel);

                var moreImage = new Image
                {
                    Source = ImageSource.FromFile("more.png"),
                    ClassId = "popup",
                    HeightRequest = 25d,
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Margin = new Thickness(0, 10, 0, 0)
                };
                Grid.SetRow(moreImage, 0);
                Grid.SetColumn(moreImage, 1);
                var moreTap = new TapGestureRecognizer();
                moreTap.Tapped += ContentPartnersVideoShare_Tapped;
                moreTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                moreImage.GestureRecognizers.Add(moreTap);
                itemGrid.Children.Add(moreImage);

                var titleLabel = new Label
                {
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.White,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    FontFamily = GetNormalFont(),
                    Margin = new Thickness(3, 0),
                    FontSize = new OnIdiom<double> { Phone = 12d, Tablet = 20d }
                };
                Grid.SetRow(titleLabel, 1);
                Grid.SetColumnSpan(titleLabel, 2);
                titleLabel.SetBinding(Label.TextProperty, "VideoTitle");
                itemGrid.Children.Add(titleLabel);

                return itemGrid;
            });
        }

        private string GetNormalFont()
        {
            object font;
            if (Resources != null && Resources.TryGetValue("NormalFont", out font))
            {
                return font as string;
            }
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue("NormalFont", out font))
            {
                return font as string;
            }
            return null;
        }
        
        
#if OTHER_PROGRAM // belongs to another program (ContentVideoDemand, VideoDemandModel, BTTUtils, Shell)
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height); //must be called
            if (width > height)
            {
                 ContentVideoDemand.ColumnCount = 4;
            }
            else
            {
                 ContentVideoDemand.ColumnCount = 2;
            }
        }
        private async void GridContent_Tapped(object sender, EventArgs e)
        {
            
            VideoDemandModel model = (VideoDemandModel)((Grid)sender).BindingContext;
            
            await BTTUtils.LogUserActivity("DemandVideoPage", "VideoOnDemondPlaying", "" + model.VideoIDValue + "=" + model.Title);
            await Shell.Current.GoToAsync("prepareplayer?videoId=" + "" + model.VideoIDValue+".0", true);
        }
        private async  void ContentPartnersVideoShare_Tapped(object sender, EventArgs e)
        {
            BTTUtils.LogUserActivity("DemandVideoPage", "ContentPartnersVideoShareButton", "On Website Clicked");
				if (Device.OS != TargetPlatform.WinPhone)
				{
					if (CrossConnectivity.Current.IsConnected)
					{
						ViewModel.IsBusy = true;
						try
						{
						
									await Launcher.OpenAsync(new Uri(BTTUtils.GetCurretWebsiteURL()));

						}
						catch
						{
							await BTTUtils.DisplayAlert("Connection Error", "Could not open website, try again later.", "OK");
							ViewModel.IsBusy = false;
						}
						ViewModel.IsBusy = false;
					}
					else
					{
						await BTTUtils.DisplayAlert("Connection Error", "An internet connection is required to share on social media.", "OK");
						ViewModel.IsBusy = false;
					}
				}
				else
				{
					ViewModel.IsBusy = false;
					await BTTUtils.DisplayAlert("Unavailable", "This feature is not available at this time, please give us some time as we work on it.", "OK");
				}
			}

		
		
#endif
    }
}
