/*
 * Subscription page that lists three plans and starts a purchase for the chosen one. On Android it
 * loads plan names and prices from the app's API; a tap builds a payment address from the stored
 * user data and the plan name, then pushes a payment web view. On iOS it reads three subscription
 * products from the store through the in-app billing plugin and keeps each plan id and its trimmed
 * price in fields. A tap then buys through the store and posts the result to the API, so the iOS
 * tap handlers depend on that load having filled the fields. On tablets the page also pushes the
 * device toward landscape.
 */
using System;
using System.CodeDom.Compiler;
using System.Net.Http;
using System.Resources;
using System.Runtime.CompilerServices;
using FormsControls.Base;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.InAppBilling;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Diagnostics;

namespace MileTro.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Subscription : ContentPage, IAnimationPage
	{
		/// <summary>
		/// One-way bindable title whose default comes from FormatedNavTitle, read once when the
		/// static field is initialized.
		/// </summary>
		public static readonly BindableProperty NavTitleProperty = BindableProperty.Create(nameof(NavTitle),
			typeof(FormattedString), typeof(Subscription), FormatedNavTitle, BindingMode.OneWay, null, null, null, null,
			null);

		/// <summary>
		/// Base of the Android payment address; each tap handler appends email, name and
		/// title-cased plan name, separated by slashes.
		/// </summary>
		public static string sourceLink = "https://www.streaming-provider.example/mobile-payment/";

		/// <summary>
		/// Set by the constructor; when true, the Android tap handlers await one more modal pop
		/// after CloseModal before pushing the payment page.
		/// </summary>
		private bool modal;

		/// <summary>
		/// Filled only on iOS from the store's localized price with peso or dollar signs trimmed
		/// from the ends, e.g. "₱149.00" becomes "149.00", then sent as UserPlanPrice.
		/// </summary>
		private string MonthlyPrice;

		private string QuarterlyPrice;

		private string AnnualPrice;

		/// <summary>
		/// Store product ids kept on iOS and passed to iOSPurchase; they stay null until the
		/// product load has matched them.
		/// </summary>
		private string SubsPlan1;

		private string SubsPlan2;

		private string SubsPlan3;

		public FormattedString NavTitle
		{
			get => (FormattedString) GetValue(NavTitleProperty);
			set => SetValue(NavTitleProperty, value);
		}

		/// <summary>
		/// Builds a new two-span string on every read; the setter discards any value.
		/// </summary>
		public static FormattedString FormatedNavTitle
		{
			get => new FormattedString
			{
				Spans =
				{
					new Span {Text = "NOVA ", TextColor = Color.White},
					new Span {Text = "TV", TextColor = Color.Red}
				}
			};
			set { }
		}

		/// <summary>
		/// Empty because IAnimationPage requires these callbacks and the page needs no work around
		/// its animation.
		/// </summary>
		public void OnAnimationStarted(bool isPopAnimation)
		{
		}

		public void OnAnimationFinished(bool isPopAnimation)
		{
		}

		public IPageAnimation PageAnimation { get; } = new SlidePageAnimation
		{
			Duration = AnimationDuration.Medium,
			Subtype = AnimationSubtype.FromRight
		};

		public Subscription(bool modal = false)
		{
			InitializeComponent();
			// The loader is async void, so it runs only until its first await and the constructor
			// goes on; labels fill in later on the UI thread.
			getSubscriptionDetails();
			BindingContext = this;
			IsBusy = false;
			this.modal = modal;
		}

		/// <summary>
		/// Each platform is checked separately, so on any other platform nothing loads and the plan
		/// layout stays as declared in XAML.
		/// </summary>
		async void getSubscriptionDetails()
		{
			if (Device.RuntimePlatform == "Android")
				try
				{
					loadingIcon.IsVisible = true;
					activityIndicator.IsRunning = true;

					var response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/get/subscription-details"));
					if (response.IsSuccessStatusCode)
					{
						var result = JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync());

						// Position in the returned array decides the slot: the first three items
						// fill slots one to three, later items are ignored, and with fewer items
						// the remaining slots keep their XAML text.
						var index = 0;
						foreach (var subItem in ((JContainer) result!)!)
						{
							index++;

							if (index == 1)
							{
								subName1.Text = subItem["name"]!.ToString().ToUpper();
								// The price is rounded down to a whole number, e.g. 149.99 shows
								// as "PHP 149".
								subPrice1.Text = "PHP " + Math.Floor(Convert.ToDouble(subItem["price"]));
							}
							else if (index == 2)
							{
								subName2.Text = subItem["name"]!.ToString().ToUpper();
								subPrice2.Text = "PHP " + Math.Floor(Convert.ToDouble(subItem["price"]));
							}
							else if (index == 3)
							{
								subName3.Text = subItem["name"]!.ToString().ToUpper();
								subPrice3.Text = "PHP " + Math.Floor(Convert.ToDouble(subItem["price"]));
							}
						}
					}
					else
					{
						// A non-success status closes the topmost modal page instead of showing
						// empty plans.
						await Application.Current.MainPage.Navigation.PopModalAsync();
					}
				}
				catch (Exception ex)
				{
					await Application.Current.MainPage.Navigation.PopModalAsync();
				}
				finally
				{
					// Runs on success and failure alike, so the spinner is always hidden and the
					// plan layout shown.
					loadingIcon.IsVisible = false;
					activityIndicator.IsRunning = false;

					subsDesign.IsVisible = true;
				}

			if (Device.RuntimePlatform == "iOS")
			{
				var billing = CrossInAppBilling.Current;

				try
				{
					loadingIcon.IsVisible = true;
					activityIndicator.IsRunning = true;

					// These ids are matched below by exact string, so they must equal the product
					// ids configured in the store.
					var productIds = new[] {"Monthly", "Quarterly", "Annual"};

					var connected = await billing.ConnectAsync();

					if (connected)
					{
						// Only products the store returns are shown; an id it does not return
						// leaves that slot and its plan and price fields unset.
						var items = await billing.GetProductInfoAsync(ItemType.Subscription, productIds);

						char[] removeCurrency = {'₱', '$'};

						foreach (var item in items)
						{
							if (item.ProductId == "Monthly")
							{
								var subscriptionPriceWithCurrency = item.LocalizedPrice;

								subName1.Text = item.ProductId.ToString().ToUpper();
								subPrice1.Text = item.LocalizedPrice;
								MonthlyPrice = subscriptionPriceWithCurrency.Trim(removeCurrency);
								SubsPlan1 = item.ProductId;
							}
							else if (item.ProductId == "Quarterly")
							{
								var subscriptionPriceWithCurrency = item.LocalizedPrice;

								subName2.Text = item.ProductId.ToString().ToUpper();
								subPrice2.Text = item.LocalizedPrice;
								QuarterlyPrice = subscriptionPriceWithCurrency.Trim(removeCurrency);
								SubsPlan2 = item.ProductId;
							}
							else if (item.ProductId == "Annual")
							{
								var subscriptionPriceWithCurrency = item.LocalizedPrice;

								subName3.Text = item.ProductId.ToString().ToUpper();
								subPrice3.Text = item.LocalizedPrice;
								AnnualPrice = subscriptionPriceWithCurrency.Trim(removeCurrency);
								SubsPlan3 = item.ProductId;
							}
						}
					}
				}
				catch (InAppBillingPurchaseException purchaseEx)
				{
					var message = string.Empty;

					switch (purchaseEx.PurchaseError)
					{
						case PurchaseError.AppStoreUnavailable:
							message = "Currently the app store seems to be unavailable. Try again later.";
							break;
						case PurchaseError.BillingUnavailable:
							message = "Billing seems to be unavailable, please try again later.";
							break;
						case PurchaseError.PaymentInvalid:
							message = "Payment seems to be invalid, please try again.";
							break;
						case PurchaseError.PaymentNotAllowed:
							message = "Payment does not seem to be enabled/allowed, please try again.";
							break;
						default:
							break;
					}

					// Returning from the catch still runs the finally block, so the spinner is
					// hidden and billing disconnected either way.
					if (string.IsNullOrWhiteSpace(message)) return;
				}
				catch (Exception ex)
				{
					return;
				}
				finally
				{
					loadingIcon.IsVisible = false;
					activityIndicator.IsRunning = false;

					subsDesign.IsVisible = true;

					// The connection is closed after loading; iOSPurchase opens its own before
					// buying.
					await billing.DisconnectAsync();
				}
			}
		}

		/// <summary>
		/// First plan; unlike the other two handlers it also opens a billing connection before
		/// branching on platform.
		/// </summary>
		private async void Handle_Tapped1(object sender, EventArgs args)
		{
			await CrossInAppBilling.Current.ConnectAsync();

			if (Device.RuntimePlatform == "Android")
			{
				var UserData = JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty"));
				// The label is lowered before title-casing because ToTitleCase leaves all-caps
				// words unchanged; "MONTHLY" becomes "Monthly".
				string formatedSource = sourceLink + $"{((JToken) UserData!)["Email"]}" + "/" +
				                        $"{((JToken) UserData)["Name"]}" + "/" +
				                        System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(subName1
					                        .Text
					                        .ToLower());

				// CloseModal starts popping every modal; when the page was opened as a modal, one
				// further pop is awaited before the payment page goes onto the main navigation
				// stack.
				CloseModal();

				if (modal) await Application.Current.MainPage.Navigation.PopModalAsync();

				await Application.Current.MainPage.Navigation.PushAsync(
					new PaymentWebView(
						formatedSource));
			}
			else if (Device.RuntimePlatform == "iOS")
			{
				iOSPurchase(SubsPlan1, MonthlyPrice);
			}
		}

		/// <summary>
		/// Same flow as the first handler, for the second slot.
		/// </summary>
		private async void Handle_Tapped2(object sender, EventArgs args)
		{
			if (Device.RuntimePlatform == "Android")
			{
				var UserData = JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty"));

				string formatedSource = sourceLink + $"{((JToken) UserData!)["Email"]}" + "/" +
				                        $"{((JToken) UserData)["Name"]}" + "/" +
				                        System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(subName2
					                        .Text
					                        .ToLower());

				CloseModal();

				if (modal) await Application.Current.MainPage.Navigation.PopModalAsync();

				await Application.Current.MainPage.Navigation.PushAsync(
					new PaymentWebView(
						formatedSource));
			}
			else if (Device.RuntimePlatform == "iOS")
			{
				iOSPurchase(SubsPlan2, QuarterlyPrice);
			}
		}

		/// <summary>
		/// Same flow as the first handler, for the third slot.
		/// </summary>
		private async void Handle_Tapped3(object sender, EventArgs args)
		{
			if (Device.RuntimePlatform == "Android")
			{
				var UserData = JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty"));
				string formatedSource = sourceLink + $"{((JToken) UserData!)["Email"]}" + "/" +
				                        $"{((JToken) UserData)["Name"]}" + "/" +
				                        System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(subName3
					                        .Text
					                        .ToLower());

				CloseModal();

				if (modal) await Application.Current.MainPage.Navigation.PopModalAsync();

				await Application.Current.MainPage.Navigation.PushAsync(
					new PaymentWebView(
						formatedSource));
			}
			else if (Device.RuntimePlatform == "iOS")
			{
				iOSPurchase(SubsPlan3, AnnualPrice);
			}
		}

		/// <summary>
		/// The count is read once before the loop, so exactly that many pops are awaited; with two
		/// modals open, two pops run.
		/// </summary>
		public async void CloseModal()
		{
			var numModals = Application.Current.MainPage.Navigation.ModalStack.Count;
			for (var currModal = 0; currModal < numModals; currModal++)
				await Application.Current.MainPage.Navigation.PopModalAsync();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Records the open view in shared app state so other code can tell which page is
			// showing.
			App.currentOpenView = "Subscription";

			var padding = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets(
				On<Xamarin.Forms.PlatformConfiguration.iOS>());
			// The safe-area insets get a fixed top of 30 and are applied only on iOS.
			padding.Top = 30;

			if (Device.RuntimePlatform == "iOS")
				Padding = padding;

			if (Device.Idiom == TargetIdiom.Tablet)
			{
				MessagingCenter.Send(this, "PreventPortrait");
			}
			else
			{
				// Font size follows the main page height: at a height of 900, iOS gets 18 and
				// Android 20.
				if (Device.RuntimePlatform == "iOS")
					SubsText.FontSize = (float) Application.Current.MainPage.Height / 50f;
				else
					SubsText.FontSize = (float) Application.Current.MainPage.Height / 45f;

				SubsText.Text = "Ads-FREE access to VIDEO ON DEMAND \nand LIVE TV channels";
			}
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);

			// On tablets, any portrait size allocation asks the orientation service to switch back
			// to landscape.
			if (Device.Idiom == TargetIdiom.Tablet)
				if (width < height)
				{
					MessagingCenter.Send(this, "PreventPortrait");

					DependencyService.Get<IOrientationService>().Landscape();
				}
		}

		/// <summary>
		/// Connects to billing, buys the given product through the store, then reports plan, user
		/// and price to the API; the outcome sets the rate-us preference and closes the pages.
		/// </summary>
		public async void iOSPurchase(string subscriptionPlan, string subsPrice)
		{
			var PurchaseIsSuccessful = false;

			var billing = CrossInAppBilling.Current;
			var httpClient = new HttpClient();

			try
			{
				loadingIcon.IsVisible = true;
				activityIndicator.IsRunning = true;

				var connected = await CrossInAppBilling.Current.ConnectAsync();

				var UserData = JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty"));

				// The payload is built before the purchase from the stored user data and the plan
				// id and price chosen by the tapping handler.
				var item = new
				{
					UserPackage = subscriptionPlan,
					UserEmail = ((JToken) UserData!)["Email"],
					UserName = ((JToken) UserData)["Name"],
					UserPlanPrice = subsPrice
				};

				var serializedItem = JsonConvert.SerializeObject(item);

				// StringContent is sent with its default plain-text media type.
				var InAppPurchaseItemsToPost = new StringContent(serializedItem);

				if (connected)
				{
					var verify = DependencyService
						.Get<IInAppBillingVerifyPurchase>();


					// A null purchase result skips the API post, leaving the success flag false.
					var purchase = await CrossInAppBilling.Current.PurchaseAsync(subscriptionPlan, ItemType.Subscription);

					if (purchase != null)
					{
						var HttpRes =
							await httpClient.PostAsync(App.apiLink + "/payment/process-payment-inapp",
								InAppPurchaseItemsToPost);

						// Success here means only that the API answered with a success status.
						if (HttpRes.IsSuccessStatusCode)
						{
							PurchaseIsSuccessful = true;
						}
						else
						{
							PurchaseIsSuccessful = false;
						}
					}
				}
			}
			catch (InAppBillingPurchaseException purchaseEx)
			{
				var message = string.Empty;

				switch (purchaseEx.PurchaseError)
				{
					case PurchaseError.AppStoreUnavailable:
						message = "Currently the app store seems to be unavailable. Try again later.";
						break;
					case PurchaseError.BillingUnavailable:
						message = "Billing seems to be unavailable, please try again later.";
						break;
					case PurchaseError.PaymentInvalid:
						message = "Payment seems to be invalid, please try again.";
						break;
					case PurchaseError.PaymentNotAllowed:
						message = "Payment does not seem to be enabled/allowed, please try again.";
						break;
					default:
						break;
				}

				if (string.IsNullOrWhiteSpace(message)) return;
			}
			catch (Exception ex)
			{
				return;
			}
			finally
			{
				// The finally block also runs after the catch blocks return, so the flag, spinner
				// and disconnect are handled on every path; on success it closes the modal and
				// returns to the root page.
				if (PurchaseIsSuccessful)
				{
					Preferences.Set("ShowRateUsPrompt", true);

					Application.Current.MainPage.Navigation.PopModalAsync();
					Application.Current.MainPage.Navigation.PopToRootAsync();
				}
				else
				{
					Preferences.Set("ShowRateUsPrompt", false);
				}

				loadingIcon.IsVisible = false;
				activityIndicator.IsRunning = false;

				await billing.DisconnectAsync();
			}
		}
	}
}
