using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using MileTro.Services;
using MileTro.Views.Account;
using MileTro.Views.Menus;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static MileTro.Views.ViewLiveTv;
using static MileTro.Views.ViewVideoOnDemand;

namespace MileTro.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SideMenu : ContentPage
	{
#if ORIGINAL_DUPLICATE
		// The same class stands as ViewLiveTv.LiveNowObject, which this menu's lists hold.
		public class LiveNowObject
		{
			public string ImageUrl { get; set; }
			public string VideoUrl { get; set; }
			public string LiveChannelName { get; set; }
			public string Permalink { get; set; }

			public string Description { get; set; }

			public string ChannelStatus { get; set; }

			public string ColorStatus { get; set; }
		}
#endif

		private ObservableCollection<ViewLiveTv.LiveNowObject> liveChannels = new ObservableCollection<ViewLiveTv.LiveNowObject>();
		private ObservableCollection<VideoOnDemandObject> vodChannels = new ObservableCollection<VideoOnDemandObject>();
		private AuthServices authServices = new AuthServices();
		public ViewLiveTv.LiveNowObject chosenContent { get; set; }

		public VideoOnDemandObject chosenVOD { get; set; }
		public SideMenu()
		{
			InitializeComponent();
			GetLiveTvSideMenuList();
			GetVODSideMenuList();

			if (authServices.CheckIfUserLoggedIn())
			{
				AccountMenuList.IsVisible = true;
			}
			else
			{
				AccountMenuList.IsVisible = false;
			}
			BindingContext = this;
		}

		public int LiveMenuHeight { get; set; }
		public int VODMenuHeight { get; set; }

		private async void GetLiveTvSideMenuList()
		{
			Device.BeginInvokeOnMainThread(async () =>
			{
				try
				{
					if (Application.Current.Properties.ContainsKey("liveTvBannerCache"))
                    {
						try
						{
							JContainer res = (JContainer)JsonConvert.DeserializeObject((string)((JContainer)JsonConvert.DeserializeObject((string)Application.Current.Properties["liveTvBannerCache"]))["Content"]);
							foreach (JToken data in res["data"])
							{
								chosenContent = new ViewLiveTv.LiveNowObject
								{
									ImageUrl = data["allposters"]["thumb"].ToString(),
									VideoUrl = data["feed_url"].ToString(),
									LiveChannelName = data["name"].ToString(),
									Permalink = data["permalink"].ToString(),
									Description = data["story"].ToString(),
									ChannelStatus = "LIVE CHANNEL",
									ColorStatus = "#b4b4b4",
								};

								liveChannels.Add(chosenContent);

								Label lnl = new Label
								{
									Text = data["name"].ToString(),
									TextColor = Color.White,
									FontFamily = Device.RuntimePlatform == Device.iOS ? "CenturyGothicBold" : Device.RuntimePlatform == Device.Android ? "CenturyGothicBold.ttf#Open Sans" : Device.RuntimePlatform == Device.UWP ? "Assets/Fonts/CenturyGothicBold.ttf#Open Sans" : "Assets/Fonts/CenturyGothicBold.ttf#Open Sans",
									FontAttributes = FontAttributes.Bold,
									FontSize = 16,
								};

								var tapGestureRecognizerLNC = new TapGestureRecognizer();
								tapGestureRecognizerLNC.Tapped += TapGestureRecognizer_Tapped;
								tapGestureRecognizerLNC.CommandParameter = chosenContent;
								lnl.GestureRecognizers.Add(tapGestureRecognizerLNC);
								liveTvChannelExpanderHeight.Children.Add(lnl);
							}
							LiveMenuHeight = res["data"].Count() * 30;
							BindingContext = this;
						}
						catch (Exception ex)
						{
							LiveMenuHeight = liveTvChannelExpanderHeight.Children.Count * 30;
						}
                    }
					else
					{
						try
						{
							HttpResponseMessage response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-content-list?permalink=tv"));
							if (response.IsSuccessStatusCode)
							{
								string responseData = await response.Content.ReadAsStringAsync();
								if (!Application.Current.Properties.ContainsKey("liveTvBannerCache")) Application.Current.Properties.Add("liveTvBannerCache", JsonConvert.SerializeObject(new ViewLiveTv.CacheObject { Content = responseData, Timestamp = DateTime.Now.ToString() }));
								JObject content = JObject.Parse(responseData);

								JContainer res = (JContainer)JsonConvert.DeserializeObject(responseData);
								foreach (JToken data in content["data"])
								{
									chosenContent = new ViewLiveTv.LiveNowObject
									{
										ImageUrl = data["allposters"]["thumb"].ToString(),
										VideoUrl = data["feed_url"].ToString(),
										LiveChannelName = data["name"].ToString(),
										Permalink = data["permalink"].ToString(),
										Description = data["story"].ToString(),
										ChannelStatus = "LIVE CHANNEL",
										ColorStatus = "#b4b4b4",
									};

									liveChannels.Add(chosenContent);

									Label lnl = new Label
									{
										Text = data["name"].ToString(),
										TextColor = Color.White,
										FontFamily = Device.RuntimePlatform == Device.iOS ? "CenturyGothicBold" : Device.RuntimePlatform == Device.Android ? "CenturyGothicBold.ttf#Open Sans" : Device.RuntimePlatform == Device.UWP ? "Assets/Fonts/CenturyGothicBold.ttf#Open Sans" : "Assets/Fonts/CenturyGothicBold.ttf#Open Sans",
										FontAttributes = FontAttributes.Bold,
										FontSize = 16,
									};

									var tapGestureRecognizerLNC = new TapGestureRecognizer();
									tapGestureRecognizerLNC.Tapped += TapGestureRecognizer_Tapped;
									tapGestureRecognizerLNC.CommandParameter = chosenContent;
									lnl.GestureRecognizers.Add(tapGestureRecognizerLNC);
									liveTvChannelExpanderHeight.Children.Add(lnl);
								}
								LiveMenuHeight = res["data"].Count() * 30;
								BindingContext = this;
							}
						}
						catch (Exception ex)
						{
							LiveMenuHeight = liveTvChannelExpanderHeight.Children.Count * 30;
						}
					}
				}
				catch (Exception ex)
				{

				}
			});
		}

		private async void GetVODSideMenuList()
		{
			Device.BeginInvokeOnMainThread(async () =>
			{
				try
				{
					if (Application.Current.Properties.ContainsKey("vodContentCache"))
                    {
						try
						{
							JContainer res = (JContainer)JsonConvert.DeserializeObject((string)((JContainer)JsonConvert.DeserializeObject((string)Application.Current.Properties["vodContentCache"]))["Content"]);
							foreach (JToken data in res["data"])
							{
								chosenVOD = new VideoOnDemandObject
								{
									ImageUrl = data["allposters"]["thumb"].ToString(),
									ContentPartnerName = data["name"].ToString(),
									Permalink = data["permalink"].ToString(),
								};

								vodChannels.Add(chosenVOD);

								Label ltt = new Label
								{
									Text = data["name"].ToString(),
									TextColor = Color.White,
									FontFamily = Device.RuntimePlatform == Device.iOS ? "CenturyGothicBold" : Device.RuntimePlatform == Device.Android ? "CenturyGothicBold.ttf#Open Sans" : Device.RuntimePlatform == Device.UWP ? "Assets/Fonts/CenturyGothicBold.ttf#Open Sans" : "Assets/Fonts/CenturyGothicBold.ttf#Open Sans",
									FontAttributes = FontAttributes.Bold,
									FontSize = 16,
								};

								var tapGestureRecognizerLTT = new TapGestureRecognizer();
								tapGestureRecognizerLTT.Tapped += VODListMenu_Tapped;
								tapGestureRecognizerLTT.CommandParameter = chosenVOD;
								ltt.GestureRecognizers.Add(tapGestureRecognizerLTT);
								videoOnDemandExpanderHeight.Children.Add(ltt);
							}
							VODMenuHeight = res["data"].Count() * 30;
							BindingContext = this;
						}
						catch(Exception ex)
                        {
							VODMenuHeight = videoOnDemandExpanderHeight.Children.Count * 30;
                        }
                    }
					else
					{
						try
                        {
							HttpResponseMessage response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-content-list?permalink=movie&genre=content-partner"));
							if (response.IsSuccessStatusCode)
							{
								string responseData = await response.Content.ReadAsStringAsync();
								if (!Application.Current.Properties.ContainsKey("vodContentCache")) Application.Current.Properties.Add("vodContentCache", JsonConvert.SerializeObject(new ViewLiveTv.CacheObject { Content = responseData, Timestamp = DateTime.Now.ToString() }));
								JObject content = JObject.Parse(responseData);
								JContainer res = (JContainer)JsonConvert.DeserializeObject(responseData);
								foreach (JToken data in content["data"])
								{
									chosenVOD = new VideoOnDemandObject
									{
										ImageUrl = data["allposters"]["thumb"].ToString(),
										ContentPartnerName = data["name"].ToString(),
										Permalink = data["permalink"].ToString(),
									};

									vodChannels.Add(chosenVOD);

									Label ltt = new Label
									{
										Text = data["name"].ToString(),
										TextColor = Color.White,
										FontFamily = Device.RuntimePlatform == Device.iOS ? "CenturyGothicBold" : Device.RuntimePlatform == Device.Android ? "CenturyGothicBold.ttf#Open Sans" : Device.RuntimePlatform == Device.UWP ? "Assets/Fonts/CenturyGothicBold.ttf#Open Sans" : "Assets/Fonts/CenturyGothicBold.ttf#Open Sans",
										FontAttributes = FontAttributes.Bold,
										FontSize = 16,
									};
									var tapGestureRecognizerLTT = new TapGestureRecognizer();
									tapGestureRecognizerLTT.Tapped += VODListMenu_Tapped;
									tapGestureRecognizerLTT.CommandParameter = chosenVOD;
									ltt.GestureRecognizers.Add(tapGestureRecognizerLTT);
									videoOnDemandExpanderHeight.Children.Add(ltt);
								}
								VODMenuHeight = res["data"].Count() * 30;
								BindingContext = this;
							}
						}
						catch (Exception ex)
                        {
							VODMenuHeight = videoOnDemandExpanderHeight.Children.Count * 30;
                        }
					}
				}
				catch (Exception ex)
				{

				}
			});
		}

		private async void TapGestureRecognizer_Tapped(object sender,EventArgs e)
		{
			if (authServices.CheckIfUserLoggedIn())
			{
				if (await authServices.CheckIfUserSubscribed())
				{
					var label = (Label)sender;
					TapGestureRecognizer tap = (TapGestureRecognizer)label.GestureRecognizers[0];
					string imageurl = ((ViewLiveTv.LiveNowObject)tap.CommandParameter).ImageUrl;
					string videoUrl = ((ViewLiveTv.LiveNowObject)tap.CommandParameter).VideoUrl;
					string liveChannelName = ((ViewLiveTv.LiveNowObject)tap.CommandParameter).LiveChannelName;
					string permalink = ((ViewLiveTv.LiveNowObject)tap.CommandParameter).Permalink;
					string description = ((ViewLiveTv.LiveNowObject)tap.CommandParameter).Description;

					ViewLiveTv.LiveNowObject chosenContent = new ViewLiveTv.LiveNowObject
					{
						ImageUrl = imageurl,
						VideoUrl = videoUrl,
						LiveChannelName = liveChannelName,
						Permalink = permalink,
						Description = description,
						ChannelStatus = "WATCHING NOW",
						ColorStatus = "#ff4040",
					};

					liveChannels.Remove(liveChannels.Where(i => i.LiveChannelName == chosenContent.LiveChannelName).Single());
					liveChannels.Shuffle();
					liveChannels.Add(chosenContent);
					liveChannels = new ObservableCollection<ViewLiveTv.LiveNowObject>(liveChannels.Reverse());

					var liveTVcontent = new LiveTvContentPage(chosenContent, liveChannels);

					App.MasterDetail.IsPresented = false;
					await App.MasterDetail.Detail.Navigation.PushAsync(liveTVcontent, true);
				}
				else
				{
					App.MasterDetail.IsPresented = false;
					await App.MasterDetail.Detail.Navigation.PushAsync(new Login(), true);
				}
			}
			else
			{
				App.MasterDetail.IsPresented = false;
				await App.MasterDetail.Detail.Navigation.PushAsync(new Login(), true);
			}

		}

		private async void VODListMenu_Tapped(object sender, EventArgs e)
		{
			if (authServices.CheckIfUserLoggedIn())
			{
				if (await authServices.CheckIfUserSubscribed())
				{
					var label = (Label)sender;
					TapGestureRecognizer tap = (TapGestureRecognizer)label.GestureRecognizers[0];
					string imageurl = ((VideoOnDemandObject)tap.CommandParameter).ImageUrl;
					string partnerNameChannel = ((VideoOnDemandObject)tap.CommandParameter).ContentPartnerName;
					string permalink = ((VideoOnDemandObject)tap.CommandParameter).Permalink;

					VideoOnDemandObject chosenVOD = new VideoOnDemandObject
					{
						ImageUrl = imageurl,
						ContentPartnerName = partnerNameChannel,
						Permalink = permalink,
					};

					App.MasterDetail.IsPresented = false;
					await App.MasterDetail.Detail.Navigation.PushAsync(new Views.VideoOnDemandContentPage(chosenVOD), true);
				}
				else
				{
					App.MasterDetail.IsPresented = false;
					await App.MasterDetail.Detail.Navigation.PushAsync(new Login(), true);
				}
			}
			else
			{
				App.MasterDetail.IsPresented = false;
				await App.MasterDetail.Detail.Navigation.PushAsync(new Login(), true);
			}
		}

		#region Labels
		void OnLabelClick(object sender, EventArgs e)
		{
		}
		#endregion

		#region Expand/Hide Submenu 

		public ICommand ExpandHideData
        {
            get
            {
                return new Command((p) =>
                {
					string commands = p.ToString();

					switch (commands)
					{
						case "liveTvChannel":
							if (liveTvChannelExpander.ClassId == "Close")
							{
								liveTvChannelLabel.TextColor = Color.FromHex("#ff4040");
								liveTvChannelExpander.Source = ImageSource.FromFile("up.png");
								liveTvChannelExpander.ClassId = "Open";
								liveTvChannelExpanderHeight.HeightRequest = LiveMenuHeight;
							}
							else
							{
								liveTvChannelLabel.TextColor = Color.White;
								liveTvChannelExpander.Source = ImageSource.FromFile("down.png");
								liveTvChannelExpander.ClassId = "Close";
								liveTvChannelExpanderHeight.HeightRequest = 0;
							}
							break;
						case "videoOnDemand":
							if (videoOnDemandExpander.ClassId == "Close")
							{
								videoOnDemandLabel.TextColor = Color.FromHex("#ff4040");
								videoOnDemandExpander.Source = ImageSource.FromFile("up.png");
								videoOnDemandExpander.ClassId = "Open";
								videoOnDemandExpanderHeight.HeightRequest = VODMenuHeight;
							}
							else
							{
								videoOnDemandLabel.TextColor = Color.White;
								videoOnDemandExpander.Source = ImageSource.FromFile("down.png");
								videoOnDemandExpander.ClassId = "Close";
								videoOnDemandExpanderHeight.HeightRequest = 0;
							}
							break;
						case "account":
							if (accountExpander.ClassId == "Close")
							{
								accountLabel.TextColor = Color.FromHex("#ff4040");
								accountExpander.Source = ImageSource.FromFile("up.png");
								accountExpander.ClassId = "Open";
								accountExpanderHeight.HeightRequest = 90;
							}
							else
							{
								accountLabel.TextColor = Color.White;
								accountExpander.Source = ImageSource.FromFile("down.png");
								accountExpander.ClassId = "Close";
								accountExpanderHeight.HeightRequest = 0;
							}
							break;
						default:
							break;
					}
                });
            }
        }

        #endregion

        #region Navigation
        public ICommand GoToPage
        {
            get
            {
                return new Command(async (p) =>
                {
					string commands = p.ToString();

					switch (commands)
					{
						case "home":
							{
								App.MasterDetail.IsPresented = false;
								App.MasterDetail.Master = new SideMenu();
								App.MasterDetail.Detail = (new NavigationPage(new MainPageCarousel()));
							}
							break;
						case "liveTvChannel-1":
						case "liveTvChannel-2":
						case "liveTvChannel-3":
						case "liveTvChannel-4":
						case "liveTvChannel-5":
						case "liveTvChannel-6":
						case "liveTvChannel-7":
						case "liveTvChannel-8":
						case "vivaMovies":
						case "accion":
						case "pilipinasHd":
						case "islandLiving":
						case "globeStudios":
						case "panahonTv":
						case "profile":
						case "mySubscription":
							break;
						case "logout":
							{
								#region LOGOUT
								App.promptShowed = false;

								App.taskIsRunning = false;
								App.mustOpen = false;
								App.mustClose = false;

								try
								{
									App.subsToken.Cancel();
									App.ratingToken.Cancel();
									try
									{
										throw new TaskCanceledException(App.TASK);
									}
									catch (Exception e)
									{
									}
								}
								catch (Exception ex)
								{

								}

								Xamarin.Essentials.Preferences.Remove("UserData");
								Application.Current.Properties.Remove("PromptRemaining");
								await Application.Current.SavePropertiesAsync();

								await Application.Current.MainPage.Navigation.PopToRootAsync();
								App.MasterDetail.IsPresented = false;
								App.MasterDetail.Master = new SideMenu();
								App.MasterDetail.Detail = (new NavigationPage(new MainPageCarousel()));
								#endregion
							}
							break;
						case "whoWeAre":
							{
								#region WHO WE ARE
								App.MasterDetail.IsPresented = false;
								App.MasterDetail.Detail.Navigation.PushAsync(new WhoWeArePage());
								break;
								#endregion
							}
						case "ourNetwork":
							{
								#region OUR NETWORK
								App.MasterDetail.IsPresented = false;
								App.MasterDetail.Detail.Navigation.PushAsync(new OurNetworkPage());
								break;
								#endregion
							}
						case "update":
							{
								#region UPDATE
								App.MasterDetail.IsPresented = false;
								App.MasterDetail.Detail.Navigation.PushAsync(new UpdatePage());
								break;
							}
						#endregion
						case "joinUs":
							{
								#region JOIN US
								App.MasterDetail.IsPresented = false;
								App.MasterDetail.Detail.Navigation.PushAsync(new JoinUsPage());
								#endregion
							}
							break;
						case "contactUs":
							{
								#region CONTACT US
								App.MasterDetail.IsPresented = false;
								App.MasterDetail.Detail.Navigation.PushAsync(new ContactUsPage());
								#endregion
							}
							break;
						default:
							break;
					}
                });
            }
        }
		#endregion
	}

}
