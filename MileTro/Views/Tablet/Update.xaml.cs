/*
 * Loads the "update" static page from the app's server, pulls its article array into an observable
 * list bound to the tablet list view, and opens a tapped article full-screen in a modal page. The
 * constructor builds the list, loads the XAML controls, sets login-dependent visibility and then
 * starts the fetch without waiting for it, so the rows appear only after the response arrives.
 * Descriptions turn break tags into newlines for the list and back into break tags when an article
 * is opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Xamarin.Essentials;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;
using MileTro.Models;
using System.Net.Http.Headers;
using Syncfusion.ListView.XForms;
using FormsControls.Base;
using MileTro.Services;
using Syncfusion.XForms.TextInputLayout;
using Syncfusion.XForms.PopupLayout;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Syncfusion.SfRating.XForms;

namespace MileTro.Views.Tablet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Update : ContentPage, IAnimationPage
    {
        // List to hold the articles
        ObservableCollection<UpdateListModel> articles_list;
        SfPopupLayout popupLayout;
        string testData = "The quick brown fox." + "<br>" + "The quick brown fox.";

        //Allows content page to be animated when navigating
        public IPageAnimation PageAnimation { get; } = new SlidePageAnimation
        {
            Duration = AnimationDuration.Medium,
            Subtype = AnimationSubtype.Default
        };

        //Implements animation interface methods
        public void OnAnimationStarted(bool isPopAnimation)
        {

        }

        //Implements animation interface methods
        public void OnAnimationFinished(bool isPopAnimation)
        {

        }

        /// Page is intialised
        public Update()
        {
            // Created before the fetch starts, because GetPageDetails clears and fills this same
            // collection.
            articles_list = new ObservableCollection<UpdateListModel>();
            // Must run before the visibility check, which uses the named controls Searcher and
            // LoginSignupGrid.
            InitializeComponent();
            CheckIfUserLoggedIn();
            // Async void, so the constructor returns before the articles arrive.
            GetPageDetails();
            articleListView.ItemTapped += async (s, e) =>
            {
                // A tap with no bound item is ignored.
                if (e.ItemData == null) return;
                var article_image = (e.ItemData as UpdateListModel).Image;
                var article_title = (e.ItemData as UpdateListModel).Title;
                // Undoes the load-time conversion so the full page gets break tags again. For
                // example, "A<br>B" is shown as two lines in the list and is passed on as
                // "A<br>B"; an escaped "&lt;br&gt;" also comes back as "<br>".
                var article_description = (e.ItemData as UpdateListModel).Description.Replace("\n", "<br>");
                var article_date = (e.ItemData as UpdateListModel).Date;
                var article_source = (e.ItemData as UpdateListModel).Source;
                var article_publisher = (e.ItemData as UpdateListModel).Publisher;
                // Pushed as a modal page over the list, with all six article fields passed by
                // value.
                await Navigation.PushModalAsync(new Views.Menus.UpdateContentPage(article_image, article_title, article_description, article_date, article_source, article_publisher));
            };
        }

        /// Gets the page detail from the server
        private async void GetPageDetails()
        {
            try
            {
            // Get response
            var responseData = await App.hTTPClient.GetAsync(new System.Uri(App.apiLink + "/content/get-static-pages?permalink=update"));

            // check the status, if the response is successfull
            if (responseData.IsSuccessStatusCode)
            {
                // Runs only for a success status; otherwise the list keeps whatever it held
                // before.
                var responseContent = await responseData.Content.ReadAsStringAsync();
                JObject jsonSeriesOBj = JObject.Parse(responseContent);
                // The response's "content" value is turned back into text and parsed a second
                // time, so that its "articles" array can be indexed.
                JContainer jsonReceivedData = (JContainer)JsonConvert.DeserializeObject(((JContainer)JsonConvert.DeserializeObject(responseContent))["content"].ToString());

                // Clear the list
                articles_list.Clear();
                // Each article's six fields are read by their exact capitalised keys.
                foreach (var contentData in jsonReceivedData["articles"])
                {
                    // Lines is bound to the description label's MaxLines, so every summary is cut
                    // to four lines.
                    articles_list.Add(new UpdateListModel()
                    {
                        // Populate the list with new data
                        Image = contentData["Image"].ToString(),
                        Description = contentData["Description"].ToString().Replace("<br>", "\n").Replace("&lt;br&gt;", "\n"),
                        Title = contentData["Title"].ToString(),
                        Publisher = contentData["Publisher"].ToString(),
                        Date = contentData["Date"].ToString(),
                        Source = contentData["Source"].ToString(),
                        Lines = "4"
                    });
                }
                // Set the source to the list view
                articleListView.ItemsSource = articles_list;
            }
            }
            catch (Exception)
            {
                await DisplayAlert("Error", "Unable to load updates.", "OK");
            }
        }

        // Open search page
        public void OpenSearchCommand(object sender, EventArgs args)
        {
            // Sends whatever is typed in the entry; the search box is shown only to signed-in
            // users.
            Navigation.PushAsync(new Search(SearchValue.Text));
        }

        /// Opens the login/sign up page for the login button
        private void Login_Pressed(object sender, EventArgs e)
        {
            // The login button passes 0; the sign-up handler below passes 1.
            Navigation.PushAsync(new LogInSignUp(0));
        }

        /// Opens the login/sign up page for the sign up button
        private void Signup_Pressed(object sender, EventArgs e)
        {
            Navigation.PushAsync(new LogInSignUp(1));
        }

        /// Checks if the user is logged in if so then only display other option apart from login button
        private bool CheckIfUserLoggedIn()
        {
            // Only the presence of the "UserData" key is checked, not its value; when it is
            // present, the search box replaces the login and sign-up buttons and the method
            // returns true.
            if (Preferences.ContainsKey("UserData"))
            {
                LoginSignupGrid.IsVisible = false;
                Searcher.IsVisible = true;
                return true;
            }
            else
            {
                LoginSignupGrid.IsVisible = true;
                Searcher.IsVisible = false;
                return false;
            }
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
           
        }

        public class Articles
        {
            // Declarations
            public string Image { get; set; }
            public string Description { get; set; }
            public string Title { get; set; }
            public string Publisher { get; set; }
            public string Date { get; set; }
            public string Source { get; set; }
        }

    }
}
