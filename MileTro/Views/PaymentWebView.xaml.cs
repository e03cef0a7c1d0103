/*
 * Hosts the payment flow in a web view named Browser and reacts to the URLs it visits. Navigation
 * handlers match payment-error, gateway-cancel and payment-success addresses, cancel those loads
 * and set transactionFailed, which all exits share. BackCommand is the common exit: after a
 * success it opens a one-time star-rating popup, and otherwise it calls beam.resetData and pops
 * back to the root page. The rating popup sends the chosen value to the API and rewrites the
 * "UserData" JSON in Preferences with IsRated set to "1". Closing that popup returns to the root
 * page.
 */
using static MileTro.Views.Account.Login;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Syncfusion.SfRating.XForms;
using Syncfusion.XForms.PopupLayout;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentWebView : ContentPage
    {
        SfPopupLayout popupLayout = new SfPopupLayout();
        /// <summary>
        /// Every failed or cancelled exit calls resetData on this object, passing the result of its
        /// own FULLVID().
        /// </summary>
        BEAM beam = new BEAM();
        /// <summary>
        /// Starts as true, so any exit taken before a success URL is seen follows the failure path.
        /// Only Handle_Navigating changes it: false on a success URL, true on an error URL.
        /// </summary>
        bool transactionFailed = true;

        DataTemplate templateView;
        Label popupContent;
        /// <summary>
        /// ICommand whose Execute pops the current page from the main page's navigation stack.
        /// </summary>
        public class AcceptButtonCustomCommand : System.Windows.Input.ICommand
        {
            public bool CanExecute(object parameter)
            {
                return false;
            }

            /// <summary>
            /// async void, so an exception from PopAsync is not returned to whoever called Execute.
            /// </summary>
            public async void Execute(object parameter)
            {
                await Application.Current.MainPage.Navigation.PopAsync();
            }

            public event EventHandler CanExecuteChanged;
        }

        /// <summary>
        /// Builds and shows a popup whose title is msg and whose body is dtls. The popup is a new
        /// local SfPopupLayout, not the popupLayout field, so calls to this method never share
        /// state.
        /// </summary>
        void OpenModal(string msg, string dtls)
        {
            // Initializing the Popuplayout 
            SfPopupLayout popupLayout = new SfPopupLayout();
            Label Rate = new Label();
            Frame ButtonFrame = new Frame();
            // Initializing the popupview
            popupLayout.PopupView.ShowCloseButton = false;
            popupLayout.PopupView.ShowHeader = false;
            popupLayout.PopupView.WidthRequest = 300;

            popupLayout.PopupView.PopupStyle.BorderColor = Color.Transparent;
            popupLayout.PopupView.PopupStyle.FooterBackgroundColor = Color.Transparent;
            popupLayout.PopupView.PopupStyle.AcceptButtonBackgroundColor = Color.Transparent;
            popupLayout.PopupView.PopupStyle.AcceptButtonTextColor = Color.Transparent;
            popupLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            popupLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            // The template builds a new view tree each time the popup asks for content. It closes
            // over the Rate label and ButtonFrame created above, so repeated calls reuse those
            // same two instances.
            popupLayout.PopupView.ContentTemplate = new DataTemplate(() =>
            {
                StackLayout ratingView = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,

                };

                Label header_title = new Label()
                {
                    Text = msg,
                    TextColor = Color.White,
                    FontSize = 22,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Start,

                    FontFamily = Application.Current.Resources["NormalFont"].ToString(),
                };

                ratingView.Children.Add(header_title);

                Label header_description = new Label()
                {
                    Text = dtls,
                    TextColor = Color.White,
                    FontSize = 18,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center,

                    FontFamily = Application.Current.Resources["NormalFont"].ToString(),
                };
                ratingView.Children.Add(header_description);

                StackLayout RateView = new StackLayout();
                RateView.Spacing = 0;



                ButtonFrame.CornerRadius = 10;
                ButtonFrame.Padding = new Thickness(50, 0);
                ButtonFrame.Margin = new Thickness(50, 0);
                ButtonFrame.BackgroundColor = Color.RoyalBlue;

                // Submit text
                Rate.Text = "Ok";
                Rate.TextColor = Color.White;
                Rate.FontSize = 18;
                Rate.FontAttributes = FontAttributes.Bold;
                Rate.HorizontalTextAlignment = TextAlignment.Center;
                Rate.VerticalTextAlignment = TextAlignment.Center;
                Rate.Margin = new Thickness(0, 10);
                Rate.FontFamily = Application.Current.Resources["NormalFont"].ToString();

                RateView.Children.Add(Rate);

                ButtonFrame.Content = RateView;
                // The Ok frame is added but hidden. Nothing in this method makes it visible.
                ButtonFrame.IsVisible = false;

                // Adding Action Stack
                ratingView.Children.Add(ButtonFrame);
                

                // The yellow-bordered black frame provides the visible card, because the popup's
                // own border and footer colors are set to transparent above.
                Frame contentFrame = new Frame()
                {
                    CornerRadius = 25,
                    BorderColor = Color.Yellow,
                    BackgroundColor = Color.Black,
                    Content = ratingView
                };

                return contentFrame;

            });

            // The popup is shown without handlers for Closing, so dismissing it does not change
            // navigation.
            popupLayout.Show();

           


        }

        /// <summary>
        /// Loads whatever URL the caller passes. This constructor adds no navigation filter of its
        /// own.
        /// </summary>
        public PaymentWebView(string parameter)
        {
            InitializeComponent();
            Browser.Source = parameter;
        }

        /// <summary>
        /// Loads the fixed portal start page and cancels any navigation whose URL starts with the
        /// prefix checked below.
        /// </summary>
        public PaymentWebView()
        {
            InitializeComponent();

            Browser.Source = "https://www.tvportal.example/";
            Browser.Navigating += async (s, e) =>
            {
                // A matching URL is not loaded. The page pops itself instead, so the user returns
                // to the previous page.
                if (e.Url.StartsWith("https://www.facebook.com"))
                {
                    e.Cancel = true;
                    await Navigation.PopAsync();
                }
            };
        }

        /// <summary>
        /// Runs with the URL of a page that has finished loading. It matches the portal's error
        /// page, in either the path or the hash-route form, and the gateway's cancel page.
        /// </summary>
        private async void Handle_Navigated(object sender, WebNavigatedEventArgs e)
        {
            // Contains is a substring test, so a match anywhere in the URL counts, including in a
            // query string.
            if (e.Url.Contains("tvportal.example/payment-error") || e.Url.Contains("tvportal.example/#/payment-error") || e.Url.Contains("payment.ipay88.com.ph/epayment/PaymentCancel.asp"))
            {
                EventArgs ev = new EventArgs();
                // Data is reset here, and BackCommand resets it again when transactionFailed is
                // still true.
                beam.resetData(beam.FULLVID());
                // backImage is passed only as the sender. BackCommand ignores both of its
                // arguments.
                BackCommand(backImage, ev);
            }
            else if (e.Url.Contains("tvportal.example/payment-success") || e.Url.Contains("tvportal.example/#/payment-success"))
            {
            }
        }

        /// <summary>
        /// Back-button handler. After a failure it hides the loading overlay, resets data and pops
        /// a single page. After a success it hides the overlay and defers to BackCommand, which
        /// opens the rating popup.
        /// </summary>
        private async void btnGoBack_Clicked(object sender, EventArgs e)
        {
            if (transactionFailed)
            {
                popupLoadingView.IsVisible = false;
                beam.resetData(beam.FULLVID());
                await Application.Current.MainPage.Navigation.PopAsync(true);
            }
            else
            {
                popupLoadingView.IsVisible = false;
                EventArgs a = new EventArgs();
                BackCommand(backImage, a);
            }
        }

        /// <summary>
        /// Runs before a URL loads, so it can set e.Cancel and keep the result pages from showing
        /// in the web view.
        /// </summary>
        private async void Handle_Navigating(object sender, WebNavigatingEventArgs e)
        {
            if (e.Url.Contains("tvportal.example/payment-error") || e.Url.Contains("tvportal.example/#/payment-error"))
            {
                Uri uri = new Uri(e.Url);
                var err_desc = "An error occured while processing your payment please try again.";
                // The error text defaults to a generic message. A query such as
                // ?err_desc=Card%20declined replaces it with the decoded "Card declined".
                if (HttpUtility.ParseQueryString(uri.Query).Get("err_desc") != null)
                {
                    err_desc = HttpUtility.ParseQueryString(uri.Query).Get("err_desc");
                }
                // The error page is always cancelled. Only on iOS does this handler also leave the
                // page; on other platforms the web view simply stays where it was.
                e.Cancel = true;
                transactionFailed = true;
                if (Device.RuntimePlatform == "iOS")
                {
                    EventArgs ev = new EventArgs();
                    BackCommand(backImage, ev);
                }
            }
            else if (e.Url.Contains("tvportal.example/payment-success") || e.Url.Contains("tvportal.example/#/payment-success"))
            {
                // Each field keeps its default when its query key is missing. For example,
                // ?ref_no=123&amount=50 gives ref_no "REF#: 123", amount "50", and empty remark
                // and currency.
                Uri uri = new Uri(e.Url);
                var ref_no = "";
                var remark = "";
                var amount = "0";
                var currency = "";
                if (HttpUtility.ParseQueryString(uri.Query).Get("ref_no") != null)
                {
                    // The "REF#: " prefix is added only when the key is present, so a missing key
                    // leaves ref_no empty instead of "REF#: ".
                    ref_no = "REF#: " + HttpUtility.ParseQueryString(uri.Query).Get("ref_no");
                }
                if (HttpUtility.ParseQueryString(uri.Query).Get("remark") != null)
                {
                    remark = HttpUtility.ParseQueryString(uri.Query).Get("remark");
                }
                if (HttpUtility.ParseQueryString(uri.Query).Get("amount") != null)
                {
                    amount = HttpUtility.ParseQueryString(uri.Query).Get("amount");
                }
                if (HttpUtility.ParseQueryString(uri.Query).Get("currency") != null)
                {
                    currency = HttpUtility.ParseQueryString(uri.Query).Get("currency");
                }

                // transactionFailed must be false before BackCommand runs, because BackCommand
                // uses it to choose the rating popup over the reset-and-pop path.
                e.Cancel = true;
                transactionFailed = false;
                // A static flag on App, set on every success.
                App.mustClose = true;
                EventArgs a = new EventArgs();
                BackCommand(backImage, a);
            }//end if
            else if (e.Url.Contains("about:blank"))
            {
            }
        }

        private async void PopupLayout_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private async void PopupLayout_ClosingFailed(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        /// <summary>
        /// Attached to the rating popup's Closing event, so any close of that popup, including the
        /// Dismiss after a successful submit, returns to the root page.
        /// </summary>
        private async void PopupLayout_Closing1(object sender, System.ComponentModel.CancelEventArgs e)
        {
            await Application.Current.MainPage.Navigation.PopToRootAsync();
        }

        /// <summary>
        /// Reads the stored user JSON from Preferences. If IsRated is an empty string, it shows a
        /// rating popup; otherwise it goes straight to the root page. The popup's Ok control
        /// appears only once a star is chosen, and tapping it submits the rating.
        /// </summary>
        public async void OpenRating()
        {
            string res = Preferences.Get("UserData", "Empty");
            JContainer json = (JContainer)JsonConvert.DeserializeObject(res);
            // json["IsRated"] is assumed to exist. A stored value of "1", as written below after a
            // successful submit, skips the popup on later calls.
            if (json["IsRated"].ToString() == "")
            {
                SfPopupLayout popupLayout = new SfPopupLayout();
                var Rate_Tapped = new TapGestureRecognizer();
                SfRating rating = new SfRating();
                Label Rate = new Label();
                Frame ButtonFrame = new Frame();
                // Subscribing before Show means that every way of closing this popup, including
                // the Dismiss below, leads to PopToRootAsync.
                popupLayout.Closing += PopupLayout_Closing1;
                popupLayout.PopupView.ShowCloseButton = false;
                popupLayout.PopupView.ShowHeader = false;
                popupLayout.PopupView.WidthRequest = 300;

                popupLayout.PopupView.PopupStyle.BorderColor = Color.Transparent;
                popupLayout.PopupView.PopupStyle.FooterBackgroundColor = Color.Transparent;
                popupLayout.PopupView.PopupStyle.AcceptButtonBackgroundColor = Color.Transparent;
                popupLayout.PopupView.PopupStyle.AcceptButtonTextColor = Color.Transparent;
                popupLayout.PopupView.BackgroundColor = Color.Transparent;
                popupLayout.VerticalOptions = LayoutOptions.FillAndExpand;
                popupLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
                popupLayout.PopupView.PopupStyle.BorderThickness = 5;
                popupLayout.PopupView.PopupStyle.CornerRadius = 25;
                // The rating control, label and frame are created outside the template, so the
                // handlers attached below act on the same instances the template displays.
                popupLayout.PopupView.ContentTemplate = new DataTemplate(() =>
                {
                    StackLayout ratingView = new StackLayout()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                    };

                    Label header_description = new Label()
                    {
                        Text = "Rate Us!",
                        TextColor = Color.White,
                        FontSize = 18,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalOptions = LayoutOptions.Start,
                        FontFamily = Application.Current.Resources["NormalFont"].ToString(),
                    };
                    ratingView.Children.Add(header_description);
                    rating.ItemSize = 35;
                    rating.Margin = new Thickness(20);
                    rating.HorizontalOptions = LayoutOptions.Center;
                    rating.VerticalOptions = LayoutOptions.Center;
                    rating.WidthRequest = 200;
                    SfRatingSettings RatingSetting = new SfRatingSettings();
                    RatingSetting.HorizontalOptions = LayoutOptions.Center;
                    RatingSetting.VerticalOptions = LayoutOptions.Center;
                    RatingSetting.RatedFill = Color.Yellow;
                    RatingSetting.RatedStroke = Color.Yellow;
                    RatingSetting.UnRatedStroke = Color.Yellow;
                    RatingSetting.Margin = new Thickness(20);
                    rating.RatingSettings = RatingSetting;
                    ratingView.Children.Add(rating);
                    StackLayout RateView = new StackLayout();
                    RateView.Spacing = 0;




                    ButtonFrame.CornerRadius = 10;
                    ButtonFrame.Padding = new Thickness(50, 0);
                    ButtonFrame.Margin = new Thickness(50, 0);
                    ButtonFrame.BackgroundColor = Color.RoyalBlue;

                    // Submit text
                    Rate.Text = "Ok";
                    Rate.TextColor = Color.White;
                    Rate.FontSize = 18;
                    Rate.FontAttributes = FontAttributes.Bold;
                    Rate.HorizontalTextAlignment = TextAlignment.Center;
                    Rate.VerticalTextAlignment = TextAlignment.Center;
                    Rate.Margin = new Thickness(0, 10);
                    Rate.FontFamily = Application.Current.Resources["NormalFont"].ToString();
                    Rate.GestureRecognizers.Add(Rate_Tapped);

                    RateView.Children.Add(Rate);

                    ButtonFrame.Content = RateView;
                    ButtonFrame.IsVisible = false;

                    // One TapGestureRecognizer is shared by the label and its frame, so a tap on
                    // either runs the same submit handler.
                    ButtonFrame.GestureRecognizers.Add(Rate_Tapped);

                    ratingView.Children.Add(ButtonFrame);


                    Frame contentFrame = new Frame()
                    {
                        CornerRadius = 25,
                        BorderColor = Color.Yellow,
                        BackgroundColor = Color.Black,
                        Content = ratingView
                    };

                    return contentFrame;
                });
                popupLayout.Show();

                // Any property change on the rating re-evaluates visibility. A value of 0 keeps Ok
                // hidden, and any positive value, for example 3, shows it.
                rating.PropertyChanged += (s, e) =>
                {
                    if (rating.Value > 0)
                    {
                        ButtonFrame.IsVisible = true;
                    }
                    else
                    {
                        ButtonFrame.IsVisible = false;
                    }
                };

                Rate_Tapped.Tapped += async (ss, ee) =>
                {
                    // This repeats the positive-value check and also requires a "UserData" key,
                    // even though json was read from that key when the popup opened.
                    if (rating.Value > 0 && Preferences.ContainsKey("UserData"))
                    {
                        HttpResponseMessage response;
                        try
                        {
                            // A GET request carries the escaped email and the numeric rating, so a
                            // value of 4 is sent as rating=4.
                            response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/auth/update-user-rating?email=" + Uri.EscapeDataString(json["Email"].ToString()) + "&rating=" + rating.Value.ToString()));
                        }
                        catch (HttpRequestException)
                        {
                            // On a network failure or timeout, the handler returns and leaves the
                            // popup open, so the user can tap Ok again.
                            return;
                        }
                        catch (OperationCanceledException)
                        {
                            return;
                        }

                        // A non-success status code does nothing, so the popup stays open and the
                        // stored data is unchanged.
                        if (response.IsSuccessStatusCode)
                        {
                            // Rebuilds the stored login record from the JSON read when the popup
                            // opened, changing only IsRated to "1". UniqueID uses ?. so a missing
                            // key yields null.
                            var credentials = new LoginDetails
                            {
                                Token = json["Token"].ToString(),
                                UserId = json["UserId"].ToString(),
                                Email = json["Email"].ToString(),
                                Name = json["Name"].ToString(),
                                ProfileImage = json["ProfileImage"].ToString(),
                                IsSubscribed = json["IsSubscribed"].ToString(),
                                IsRated = "1",
                                UniqueID = json["UniqueID"]?.ToString(),
                                DateCache = json["DateCache"].ToString()
                            };
                            var jsonString = JsonConvert.SerializeObject(credentials);
                            // The old entry is removed and then the new serialized record is
                            // written under the same key.
                            Preferences.Remove("UserData");
                            Preferences.Set("UserData", jsonString);
                            // Dismiss fires Closing, which runs PopupLayout_Closing1 and returns
                            // to the root page.
                            popupLayout.Dismiss();
                        }

                    }
                };
            }//end if
            else
            {
                // A user who has already rated skips the popup and goes directly back to the root
                // page.
                await Application.Current.MainPage.Navigation.PopToRootAsync();
            }
        }

        /// <summary>
        /// Exit point shared by the navigation handlers and the back button. Its result depends
        /// only on transactionFailed, not on sender or args.
        /// </summary>
        public async void BackCommand(object sender, EventArgs args)
        {
            if (transactionFailed == false)
            {
                // After a success, OpenRating decides the next step: show the popup or pop to
                // root.
                OpenRating();
            }
            else
            {
                // On failure, data is reset before the whole stack is popped to the root page, not
                // just this one page.
                beam.resetData(beam.FULLVID());
                await Application.Current.MainPage.Navigation.PopToRootAsync();
            }
        }
    }
}
