/*
 * These handlers serve the popup that opens over a VOD item: Share sends a link to the video, and
 * Watch Now leads to playback, a purchase prompt or sign-in. Neither takes the item as a
 * parameter. Both read the class fields PopupPermalink, CPPermalink, PopupVideoTitle, ThisIsPpv
 * and ThisIsMuviID, so those must hold the chosen item before a tap arrives. Each handler first
 * dismisses popupLayout, then branches on authServices.CheckIfUserLoggedIn. CreatePopupContent
 * builds the popup's visuals from the shareLabel and watchLabel fields and attaches the two tap
 * recognizers to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static MileTro.App;
using MileTro.Views.Tablet;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace MileTro.Views.TabletView
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class VODTabletView : ContentView
	{
		/// <summary>
		/// A signed-in user gets the platform share sheet, and the share is then logged as a
		/// "Share" event with the video title and the user's email. A guest is sent to
		/// LogInSignUp(0) instead. IsLoading stays true from the start until either branch
		/// finishes.
		/// </summary>
		async void OnPopupImageClick(object sender, EventArgs ee)
		{
			popupLayout.Dismiss();
			IsLoading = true;
			var page = Application.Current.MainPage.Navigation.NavigationStack;

			if (authServices.CheckIfUserLoggedIn())
			{
				var watchNow = (Label)sender;
				// The share link is App.beamlink + "/vod/" + the partner permalink without "Cp-" +
				// "/" + the item permalink. For example, "Cp-island-living" with item "ep1" gives
				// beamlink/vod/island-living/ep1. The zero-size source bounds sit at mid-height,
				// 200 points left of the page's centre.
				await Share.RequestAsync(new ShareTextRequest
				{
					PresentationSourceBounds = new System.Drawing.Rectangle((int)Application.Current.MainPage.Width / 2 - 200, (int)Application.Current.MainPage.Height / 2, 0, 0),
					Text = "You should check out our Mobile App in Google Playstore and Appstore!",
					Uri = App.beamlink + "/vod/" + CPPermalink.Replace("Cp-", string.Empty) + "/" + PopupPermalink,
					Title = "Nova Channel"
				});
				// UserData in Preferences is expected to be a JSON object with an Email field
				// whenever the user counts as logged in.
				JContainer json = (JContainer)JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty"));
				DependencyService.Get<IGAService>().Track_App_Event("Share", PopupVideoTitle, json["Email"].ToString());
			}
			else if (Application.Current.MainPage.Navigation.NavigationStack.Count() == 0 || Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(LogInSignUp))//Guest User
			{

				// The else-if condition keeps a second LogInSignUp page from being stacked when
				// one is already on top.
				await Application.Current.MainPage.Navigation.PushAsync(new LogInSignUp(0), true);
			}
			IsLoading = false;
		}

		/// <summary>
		/// Nothing happens while offline except a modal NoConnectionPage. Signed-in users see the
		/// busy spinner, and LiveContent is disabled while the checks run. Guests have the item
		/// saved to Preferences and are sent to sign in.
		/// </summary>
		async void OnImageClick(object sender, EventArgs ee)
		{
			popupLayout.Dismiss();
			if (CrossConnectivity.Current.IsConnected)
			{
				var page = Application.Current.MainPage.Navigation.NavigationStack;
				if (authServices.CheckIfUserLoggedIn())
				{
					IsBusy.IsVisible = true;
					IsBusy.IsRunning = true;
					LiveContent.IsEnabled = false;
					JContainer json = (JContainer)JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty"));
					// PPV items are gated for non-subscribers (IsSubscribed "0") by a purchase
					// check. Subscribers and non-PPV items go straight to the DRM check.
					if (ThisIsPpv)
					{
						if (json["IsSubscribed"].ToString().Equals("0"))
						{
							if (await checkIfContentIsBought(json["Email"].ToString(), ThisIsMuviID))
							{
								// The DRM check runs only after the purchase is confirmed. A true
								// result shows the generic prompt instead of playback.
								if (await this.drm.checkDrmStatus())
								{
									IsBusy.IsVisible = false;
									IsBusy.IsRunning = false;
									LiveContent.IsEnabled = true;
									this.drm.openGenericPrompt(false, false);
								}
								else
								{
									// The empty branch skips pushing a second player when
									// PlayVODTabletView is already the top page.
									if (page.Count() > 0 && page.Last().GetType() == typeof(PlayVODTabletView)) { }
									else
									{

										// The old VODGAVideoTitle entry is removed first because
										// IDictionary.Add throws on an existing key.
										if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
											Application.Current.Properties.Remove("VODGAVideoTitle");

										Application.Current.Properties.Add("VODGAVideoTitle", PopupVideoTitle);
										await Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView(PopupPermalink, CPPermalink, ImageUrl, ContentPartnerName));//go to vod details
										IsBusy.IsVisible = false;
										IsBusy.IsRunning = false;
										LiveContent.IsEnabled = true;
									}
								}
							}
							else
							{
								IsBusy.IsVisible = false;
								IsBusy.IsRunning = false;
								LiveContent.IsEnabled = true;
								// Not bought: the spinner is cleared and the premium prompt opens
								// for a single-item "Alacarte" purchase of this video.
								openPremPrompt(json["Email"].ToString(), json["Name"].ToString(), "Alacarte", ThisIsMuviID, PopupVideoTitle);
							}
						}

						else
						{
							if (await this.drm.checkDrmStatus())
							{
								IsBusy.IsVisible = false;
								IsBusy.IsRunning = false;
								LiveContent.IsEnabled = true;
								this.drm.openGenericPrompt(false, false);
							}
							else
							{
								if (page.Count() > 0 && page.Last().GetType() == typeof(PlayVODTabletView)) { }
								else
								{

									if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
										Application.Current.Properties.Remove("VODGAVideoTitle");

									Application.Current.Properties.Add("VODGAVideoTitle", PopupVideoTitle);
									await Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView(PopupPermalink, CPPermalink, ImageUrl, ContentPartnerName));//go to vod details
								}
								IsBusy.IsVisible = false;
								IsBusy.IsRunning = false;
								LiveContent.IsEnabled = true;
							}
						}
					}//if is premium/ppvchann                                                
					else
					{
						if (await this.drm.checkDrmStatus())
						{
							IsBusy.IsVisible = false;
							IsBusy.IsRunning = false;
							LiveContent.IsEnabled = true;
							this.drm.openGenericPrompt(false, false);
						}
						else
						{
							if (page.Count() > 0 && page.Last().GetType() == typeof(PlayVODTabletView)) { }
							else
							{

								if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
									Application.Current.Properties.Remove("VODGAVideoTitle");

								Application.Current.Properties.Add("VODGAVideoTitle", PopupVideoTitle);
								await Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView(PopupPermalink, CPPermalink, ImageUrl, ContentPartnerName));//go to vod details
							}
							IsBusy.IsVisible = false;
							IsBusy.IsRunning = false;
							LiveContent.IsEnabled = true;
						}
					}
					json = null;
				}
				else
				{
					// Guests have the item stored under four Preferences keys, replacing any
					// earlier values. Both branches end with the same four values.
					if (Preferences.ContainsKey("vod_permalink"))
					{
						Preferences.Remove("vod_permalink");
						Preferences.Remove("vod_genre");
						Preferences.Remove("vod_image_url");
						Preferences.Remove("vod_partner_name");
						Preferences.Set("vod_permalink", PopupPermalink);
						Preferences.Set("vod_genre", CPPermalink);
						Preferences.Set("vod_image_url", ImageUrl);
						Preferences.Set("vod_partner_name", ContentPartnerName);
					}
					else
					{
						Preferences.Set("vod_permalink", PopupPermalink);
						Preferences.Set("vod_genre", CPPermalink);
						Preferences.Set("vod_image_url", ImageUrl);
						Preferences.Set("vod_partner_name", ContentPartnerName);
					}

					// LogInSignUp(0) is pushed only if it is not already the top page.
					if (page.Count() > 0 && page.Last().GetType() == typeof(LogInSignUp)) { }
					else
					{
						await Application.Current.MainPage.Navigation.PushAsync(new LogInSignUp(0), true);
					}
				}

				page = null;
			}
			else
			{
				await Application.Current.MainPage.Navigation.PushModalAsync(new NoConnectionPage());
			}
		}

		// the popup's Share and Watch Now labels and their taps (GeneratePopupLayout wires the taps)
		TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
		TapGestureRecognizer watchNowPopup_Tapped = new TapGestureRecognizer();
		Label shareLabel = new Label();
		Label watchLabel = new Label();

		/// <summary>
		/// The result is a transparent outer Frame with 5 units of padding around a rounded,
		/// yellow-bordered Frame. The inner Frame has a black background at 0.65 alpha and holds
		/// Share above Watch Now. A "NormalFont" entry must exist in the application resources,
		/// because the indexer is read directly.
		/// </summary>
		object CreatePopupContent()
		{
			var popupCustomLayout = new Frame
			{
				CornerRadius = 25,
				BorderColor = Color.Yellow,
				BackgroundColor = new Color(0, 0, 0, 0.65)
			};

			popupCustomLayout.Content = new StackLayout()
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Children =
					{
						shareLabel, watchLabel
					}
			};

			// The labels are the same field instances already placed in the stack, so styling them
			// after layout construction still takes effect.
			shareLabel.Text = "Share";
			shareLabel.TextColor = Color.White;
			shareLabel.FontSize = 18;
			shareLabel.HorizontalTextAlignment = TextAlignment.End;
			shareLabel.FontFamily = Application.Current.Resources["NormalFont"].ToString();
			shareLabel.GestureRecognizers.Add(tapGestureRecognizer);
			watchLabel.Text = "Watch Now";
			watchLabel.TextColor = Color.White;
			watchLabel.FontSize = 18;
			watchLabel.HorizontalTextAlignment = TextAlignment.End;
			watchLabel.FontFamily = Application.Current.Resources["NormalFont"].ToString();
			watchLabel.GestureRecognizers.Add(watchNowPopup_Tapped);

			var frame = new Frame()
			{
				Padding = new Thickness(5),
				Content = popupCustomLayout,
				BackgroundColor = Color.Transparent
			};

			return frame;
		}
	}
}
