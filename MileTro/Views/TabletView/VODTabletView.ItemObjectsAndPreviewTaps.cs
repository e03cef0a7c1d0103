using MileTro.Models;
using MileTro.Services;
using FFImageLoading;
using FFImageLoading.Transformations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static MileTro.Views.TabletView.VODTabletView;

namespace MileTro.Views.TabletView
{
	public partial class VODTabletView : ContentView
	{
		#region observables

		public class LiveNowObject
		{
			public string ImageUrl { get; set; }
			public string VideoUrl { get; set; }
			public string LiveChannelName { get; set; }
			public string Permalink { get; set; }
			public string Description { get; set; }
			public string ChannelStatus { get; set; }
			public string ColorStatus { get; set; }
			public Color OutlineColor { get; set; }
		}

		public class TrailersObject
		{
			public string ImageUrl { get; set; }
			public string VideoName { get; set; }
			public string VideoDuration { get; set; }
			public string Permalink { get; set; }
			public string VideoUrl { get; set; }
			public string FullVideoPermalink { get; set; }
			public string Genre { get; set; }
		}

		public class CarouselObject
		{
			public string Banner { get; set; }
			public string Permalink { get; set; }
			public string title { get; set; }
			public string titleUpper { get; set; }
			public string desc { get; set; }
			public string VODGATrackingID { get; set; }
			public string category { get; set; }
		}

		#endregion

		public class VideoOnDemandObject
		{
			public string ImageUrl { get; set; }
			public string ContentPartnerName { get; set; }
			public string Permalink { get; set; }
			public string GATrackingId { get; set; }
		}

		public class CacheObject
		{
			public string Content { get; set; }
			public string Timestamp { get; set; }
		}

#if ORIGINAL_DUPLICATE // one class for this: MileTro.Models.AlacarteDataStruct
		public class alacarteDataStruct
		{
			public String Email { get; set; }
			public String Name { get; set; }
			public String SubsName { get; set; }
			public string MuviID { get; set; }
			public string MuviName { get; set; }
		}
#endif

		private async void VODPreview_Tapped(string title, string VODGATrackingID, string Permalink, string img, string cpName)
		{
			AuthServices auth = new AuthServices();

			if (auth.CheckIfUserLoggedIn())
			{
				await auth.CheckIfUserSubscribed();

				if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
				{
					Application.Current.Properties.Remove("VODGAVideoTitle");
				}
				Application.Current.Properties.Add("VODGAVideoTitle", title); //Google Analytics

				if (Application.Current.Properties.ContainsKey("VODGATrackingID"))
				{
					Application.Current.Properties.Remove("VODGATrackingID");
				}
				Application.Current.Properties.Add("VODGATrackingID", VODGATrackingID);

				await Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView(title, Permalink, img, cpName));
			}
			else
			{
				await Application.Current.MainPage.Navigation.PushAsync(new MileTro.Views.Tablet.LogInSignUp(0));
			}
		}

		private async void VODGridButton_Tapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
		{
			IsLoading = true;

			if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected == true)
			{
				IReadOnlyList<Page> pages = Application.Current.MainPage.Navigation.NavigationStack;

				if (authServices.CheckIfUserLoggedIn())
				{
					LiveContent.IsEnabled = false;
					IsBusy.IsVisible = true;
					IsBusy.IsRunning = true;

					//Google Analytics
					if (Application.Current.Properties.ContainsKey("VODGATrackingID"))
					{
						Application.Current.Properties.Remove("VODGATrackingID");
					}
					Application.Current.Properties.Add("VODGATrackingID", ((NewVideoOnDemandObject)e.ItemData).VODGATrackingID);
					//Google Analytics ends

					var UserDetailsString = Preferences.Get("UserData", "Empty");
					JContainer UserDetails = (JContainer)JsonConvert.DeserializeObject(UserDetailsString);

					//start
					if (((NewVideoOnDemandObject)e.ItemData).IsPpv)//if PPV
					{
						if(UserDetails["IsSubscribed"].ToString().Equals("0"))
						{
							if(await checkIfContentIsBought(UserDetails["Email"].ToString(), ((NewVideoOnDemandObject)e.ItemData).MuviID))
							{
								if (await drm.checkDrmStatus())
								{
									IsBusy.IsVisible = false;
									IsBusy.IsRunning = false;
									LiveContent.IsEnabled = true;
									
									drm.openGenericPrompt(false,false);

								}
								else
								{		
									if (!(pages.Count != 0 && pages.Last().GetType() == typeof(PlayVODTabletView)))
									{
										if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
										{
											Application.Current.Properties.Remove("VODGAVideoTitle");
										}
										Application.Current.Properties.Add("VODGAVideoTitle", PopupVideoTitle); //Google Analytics

										String partner = ((NewVideoOnDemandObject)e.ItemData).Genre.Replace("Cp-", "").Replace("-", " ").ToUpper();
										await Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView(((NewVideoOnDemandObject)e.ItemData).Permalink, ((NewVideoOnDemandObject)e.ItemData).Genre, ((NewVideoOnDemandObject)e.ItemData).ImageUrl, partner));
									}

									IsBusy.IsVisible = false;
									IsBusy.IsRunning = false;
									LiveContent.IsEnabled = true;								
								} 
								
							}
							else
							{
								IsBusy.IsVisible = false;
								IsBusy.IsRunning = false;
								LiveContent.IsEnabled = true;

								openPremPrompt(UserDetails["Email"].ToString(), UserDetails["Name"].ToString(), "Alacarte", ((NewVideoOnDemandObject)e.ItemData).MuviID, ((NewVideoOnDemandObject)e.ItemData).VideoTitle);
							}
						}
						else
						{
							if (await drm.checkDrmStatus())
							{
								IsBusy.IsVisible = false;
								IsBusy.IsRunning = false;
								LiveContent.IsEnabled = true;

								drm.openGenericPrompt(false,false);

							}
							else
							{
								if (!(pages.Count != 0 && pages.Last().GetType() == typeof(PlayVODTabletView)))
								{
									if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
									{
										Application.Current.Properties.Remove("VODGAVideoTitle");
									}
									Application.Current.Properties.Add("VODGAVideoTitle", PopupVideoTitle); //Google Analytics

									String partner = ((NewVideoOnDemandObject)e.ItemData).Genre.Replace("Cp-", "").Replace("-", " ").ToUpper();
									await Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView(((NewVideoOnDemandObject)e.ItemData).Permalink, ((NewVideoOnDemandObject)e.ItemData).Genre, ((NewVideoOnDemandObject)e.ItemData).ImageUrl, partner));
								}

								IsBusy.IsVisible = false;
								IsBusy.IsRunning = false;
								LiveContent.IsEnabled = true;
							}
						}
					}
					else //if not PPV
					{
						if (await drm.checkDrmStatus())
						{
							IsBusy.IsVisible = false;
							IsBusy.IsRunning = false;
							LiveContent.IsEnabled = true;

							drm.openGenericPrompt(false,false);

						}
						else
						{
							if (!(pages.Count != 0 && pages.Last().GetType() == typeof(PlayVODTabletView)))
							{
								if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
								{
									Application.Current.Properties.Remove("VODGAVideoTitle");
								}
								Application.Current.Properties.Add("VODGAVideoTitle", PopupVideoTitle); //Google Analytics

								String partner = ((NewVideoOnDemandObject)e.ItemData).Genre.Replace("Cp-", "").Replace("-", " ").ToUpper();
								await Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView(((NewVideoOnDemandObject)e.ItemData).Permalink, ((NewVideoOnDemandObject)e.ItemData).Genre, ((NewVideoOnDemandObject)e.ItemData).ImageUrl, partner));
							}

							IsBusy.IsVisible = false;
							IsBusy.IsRunning = false;
							LiveContent.IsEnabled = true;
						}
					}
					//end
					UserDetails = null;
				}
				else //if not logged in
				{
					String partner = ((NewVideoOnDemandObject)e.ItemData).Genre.Replace("Cp-", "").Replace("-", " ").ToUpper();
					if(Preferences.ContainsKey("vod_permalink"))
					{
						Preferences.Remove("vod_permalink");
						Preferences.Remove("vod_genre");
						Preferences.Remove("vod_image_url");
						Preferences.Remove("vod_partner_name");

						Preferences.Set("vod_permalink", ((NewVideoOnDemandObject)e.ItemData).Permalink);
						Preferences.Set("vod_genre", ((NewVideoOnDemandObject)e.ItemData).Genre);
						Preferences.Set("vod_image_url", ((NewVideoOnDemandObject)e.ItemData).ImageUrl);
						Preferences.Set("vod_partner_name", partner);
					}
					else
					{
						Preferences.Set("vod_permalink", ((NewVideoOnDemandObject)e.ItemData).Permalink);
						Preferences.Set("vod_genre", ((NewVideoOnDemandObject)e.ItemData).Genre);
						Preferences.Set("vod_image_url", ((NewVideoOnDemandObject)e.ItemData).ImageUrl);
						Preferences.Set("vod_partner_name", partner);
					}
					
					if (!(pages.Count != 0 && pages.Last().GetType() == typeof(MileTro.Views.Tablet.LogInSignUp)))
					{
						await Application.Current.MainPage.Navigation.PushAsync(new MileTro.Views.Tablet.LogInSignUp(0), true);
					}	
				}

				pages = null;
			}
			else
			{
				await Application.Current.MainPage.Navigation.PushModalAsync(new NoConnectionPage());
			}
			IsLoading = false;
		}
	}
}
