/*
 * The check methods GET check_user_session for the user stored in Preferences and leave the
 * server's refusal text in msg. openGenericPrompt then shows msg in a themed popup whose closing
 * can pop the current page. startSessionPolling arms a one-shot timer whose CheckStatus callback
 * posts create_user_session and re-arms itself every 30 seconds until stop is set.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;

namespace MileTro
{
    public class DRM
    {

        /// <summary>
        /// CheckStatus reads this after each poll and parks the timer instead of re-arming it when
        /// true; startSessionPolling clears it.
        /// </summary>
        public bool stop = false;

        /// <summary>
        /// Returns false when the check succeeds, after claiming the session with a POST whose
        /// response is not inspected. Returns true with msg set to the server's text on a
        /// non-success status, or to a generic text when anything throws.
        /// </summary>
        public async Task<bool> checkDrmStatus()
        {
            try
            {

                // The body pairs reason with the email and content_id with the unique id, sent as
                // StringContent with its default text/plain type.
                var postData = new StringContent(JsonConvert.SerializeObject(new
                {

                    reason = getEmail(),
                    content_id = getUniqueID()

                }));

                using HttpClient hTTPClient = new HttpClient(new HttpClientHandler());


                // Check user session status
                HttpResponseMessage responseMsg = await hTTPClient.GetAsync(new Uri(App.apiLink + "/auth/check_user_session?email=" + Uri.EscapeDataString(getEmail()) + "&unique_id=" + Uri.EscapeDataString(getUniqueID())));

                // Any 2xx status means the session is free. The body is read only on failure, and
                // must then be JSON with a msg field or the catch takes over.
                if (responseMsg.IsSuccessStatusCode)
                {
               
                    responseMsg = await hTTPClient.PostAsync(App.apiLink + "/auth/create_user_session", postData);

                    return false;
                }

                var get_req_response = await responseMsg.Content.ReadAsStringAsync();

                JContainer results = (JContainer)JsonConvert.DeserializeObject(get_req_response);

                msg = results["msg"].ToString();

                return true;


            }
            catch (Exception)
            {
                msg = "An error occurred processing your request. Try again later.";
                return true;
            }
        }


        /// <summary>
        /// Same check as checkDrmStatus without claiming the session: false when free, true with
        /// the server's msg when refused, and false with the generic text in msg when it throws.
        /// </summary>
        public async Task<bool> checkDrmStatuS()
        {

            try
            {

                var postData = new StringContent(JsonConvert.SerializeObject(new
                {

                    reason = getEmail(),
                    content_id = getUniqueID()

                }));

                using HttpClient hTTPClient = new HttpClient(new HttpClientHandler());

                // Check user session status
                HttpResponseMessage responseMsg = await hTTPClient.GetAsync(new Uri(App.apiLink + "/auth/check_user_session?email=" + Uri.EscapeDataString(getEmail()) + "&unique_id=" + Uri.EscapeDataString(getUniqueID())));

                if (responseMsg.IsSuccessStatusCode)
                {
                
                    return false;
                }

                var get_req_response = await responseMsg.Content.ReadAsStringAsync();

                JContainer results = (JContainer)JsonConvert.DeserializeObject(get_req_response);

                msg = results["msg"].ToString();

                return true;

            }
            catch (Exception)
            {
                msg = "An error occurred processing your request. Try again later.";
                return false;
            }

        }

        


        /// <summary>
        /// Closing handlers attached by openGenericPrompt, which pop the current page from the
        /// navigation or modal stack without awaiting.
        /// </summary>
        private void PopupLayout_Closing_Gen(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Application.Current.MainPage.Navigation.PopAsync();
        }

        private void PopupLayout_Closing_Gen_Modal(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Application.Current.MainPage.Navigation.PopModalAsync();
        }

        /// <summary>
        /// The check methods write this and the popup template reads it when the popup content is
        /// built.
        /// </summary>
        private string msg = "";


        /// <summary>
        /// When condition is true, dismissing the popup also leaves the current page, through the
        /// modal stack if isModal is set and through the navigation stack otherwise.
        /// </summary>
        public async void openGenericPrompt(bool condition, bool isModal)
        {


            SfPopupLayout popupLayout = new SfPopupLayout();

            if (condition)
            {
                if (isModal)
                {
                    popupLayout.Closing += PopupLayout_Closing_Gen_Modal;
                }
                else
                {
                    popupLayout.Closing += PopupLayout_Closing_Gen;
                }
                
            }


            Label popupContent;

            // The template runs when the popup builds its content, so msg must already hold the
            // text to show.
            DataTemplate contentTemplate = new DataTemplate(() =>
            {

                Frame frame = new Frame { CornerRadius = 40, BorderColor = Color.Yellow };
                frame.BackgroundColor = Color.FromHex("#03162D");

                StackLayout panel = new StackLayout();
                panel.HorizontalOptions = LayoutOptions.FillAndExpand;
                panel.VerticalOptions = LayoutOptions.CenterAndExpand;
                panel.BackgroundColor = Color.FromHex("#03162D");

                popupContent = new Label();
                popupContent.TextColor = Color.White;
                popupContent.Text = msg;
                popupContent.FontAttributes = FontAttributes.None;
                popupContent.FontSize = 18;
                popupContent.HorizontalTextAlignment = TextAlignment.Center;
                popupContent.VerticalTextAlignment = TextAlignment.Center;

                panel.Children.Add(popupContent);

                frame.Content = panel;

                return frame;

            });

            // Hides the header, close button and accept button, or makes them transparent, so the
            // framed label is the only visible content.
            popupLayout.PopupView.ShowHeader = false;
            popupLayout.PopupView.PopupStyle.BorderColor = Color.Transparent;
            popupLayout.PopupView.PopupStyle.FooterBackgroundColor = Color.Transparent;
            popupLayout.PopupView.PopupStyle.AcceptButtonBackgroundColor = Color.Transparent;
            popupLayout.PopupView.PopupStyle.AcceptButtonTextColor = Color.Transparent;
            popupLayout.PopupView.BackgroundColor = Color.Transparent;
            popupLayout.PopupView.PopupStyle.CornerRadius = 40;
            popupLayout.PopupView.AnimationMode = AnimationMode.Zoom;
            popupLayout.PopupView.ShowCloseButton = false;

            popupLayout.PopupView.ContentTemplate = contentTemplate;
            popupLayout.Show();

        }

        /// <summary>
        /// Whether the signed-in user may use permalink in the way access names: only streaming
        /// (CookieParams.asia_StreamingAccess) is known. It needs a subscription and a free session;
        /// a guest, an unknown access, a failed check or a session in use elsewhere answer false.
        /// </summary>
        public async Task<bool> CanUseContent(string permalink, string access)
        {
            try
            {
                if (access != CookieParams.asia_StreamingAccess || !Xamarin.Essentials.Preferences.ContainsKey("UserData"))
                {
                    return false;
                }
                HttpResponseMessage responseMsg = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/auth/check_user_subscriptionV2?email=" + Uri.EscapeDataString(getEmail())));
                if (!responseMsg.IsSuccessStatusCode || JObject.Parse(await responseMsg.Content.ReadAsStringAsync())["is_subscribed"]?.ToString() != "1")
                {
                    return false;
                }
                return !await checkDrmStatus();
            }
            catch (Exception)
            {
                return false;
            }
        }

        private string getUniqueID()
        {
            // If UserData is absent the fallback text is not JSON, so parsing throws; every caller
            // here runs it inside a try.
            JContainer results = (JContainer)JsonConvert.DeserializeObject(Xamarin.Essentials.Preferences.Get("UserData", "Empty"));

            return results["UniqueID"].ToString();
        }

        private string getEmail()
        {
            JContainer results = (JContainer)JsonConvert.DeserializeObject(Xamarin.Essentials.Preferences.Get("UserData", "Empty"));

            return results["Email"].ToString();
        }



        /// <summary>
        /// Posts create_user_session on the shared App.hTTPClient to keep the session claimed; the
        /// response is ignored and exceptions are swallowed silently.
        /// </summary>
        public async void sessionPolling()
        {
            try
            {

                var postData = new StringContent(JsonConvert.SerializeObject(new
                {

                    reason = getEmail(),
                    content_id = getUniqueID()

                }));

                // Session poll
                HttpResponseMessage responseMsg = await App.hTTPClient.PostAsync(App.apiLink + "/auth/create_user_session", postData);


            }
            catch (Exception)
            {


            }
        }

        public Timer s;

        public void startSessionPolling()
        {

            stop = false;

            try
            {

                // Without stored UserData no timer is created, so polling never starts.
                if (Xamarin.Essentials.Preferences.ContainsKey("UserData"))
                {
                    // A period of Timeout.Infinite makes the timer fire once after 30000 ms; it
                    // repeats only because CheckStatus calls Change.
                    s?.Dispose();
                    s = new Timer(new TimerCallback(CheckStatus), null, 30000, Timeout.Infinite);
                }

            }
            catch (Exception)
            {
                
            }



        }


        public void CheckStatus(object stateInfo)
        {
            Console.WriteLine("DateTime:{0}\tExecuting Session polling.", DateTime.Now.ToString("h:mm:ss.fff"));
            // This async void call returns at its first await, so the timer is re-armed without
            // waiting for the POST, and polls start about every 30 seconds even when a request is
            // slow.
            sessionPolling();

            if (stop)
            {
                s.Change(Timeout.Infinite, Timeout.Infinite);
            }
            else
            {
                s.Change(30000, Timeout.Infinite);

            }

        }



    }

    /// <summary>
    /// The kinds of use DRM.CanUseContent answers for.
    /// </summary>
    public static class CookieParams
    {
        public const string asia_StreamingAccess = "streaming";
    }
}
