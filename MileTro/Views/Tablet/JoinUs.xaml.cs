/*
 * Shows a tablet page listing job vacancies fetched from the server's "join-us" static page in a
 * carousel, or a no-vacancy label when the list is empty. The constructor sets a slide animation,
 * builds the XAML, picks login/signup or search controls from stored preferences, and then starts
 * the fetch without awaiting it. Fetched items go into the shared vacancyList, which becomes the
 * carousel's source.
 */
using FormsControls.Base;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.Tablet
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class JoinUs : ContentPage, IAnimationPage
	{
		public static bool isLogin { get; set; }
		public IPageAnimation PageAnimation { get; }
		ObservableCollection<VacancyObject> vacancyList;
		public void OnAnimationStarted(bool isPopAnimation) { }
		public void OnAnimationFinished(bool isPopAnimation) { }

		public JoinUs()
		{
			vacancyList = new ObservableCollection<VacancyObject>();
			// Set a custom animation for page's appearance and
			// hidden animation while navigating backwards:
			var animation = new SlidePageAnimation();
			animation.Duration = AnimationDuration.Shorter;
			animation.Subtype = AnimationSubtype.Default;
			PageAnimation = animation;

			InitializeComponent();
			// Must follow InitializeComponent because it sets visibility on named XAML elements;
			// its result is ignored.
			CheckIfUserLoggedIn();
			// Async void, so the constructor returns before any vacancies arrive and the carousel
			// fills later.
			GetPageDetails();
			BindingContext = this;
		}

		private async void GetPageDetails()
		{
			try {
			HttpResponseMessage resultAdd = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-static-pages?permalink=join-us"));
			if (resultAdd.IsSuccessStatusCode)
			{
				string utfgString = await resultAdd.Content.ReadAsStringAsync();
				JObject jsonObj = JObject.Parse(utfgString);
				// The "content" field holds JSON as a string, so it is parsed again to reach
				// "vacancies". If any item lacks one of the four keys, the exception is swallowed
				// and ItemsSource is never set.
				var ff = (JContainer)JsonConvert.DeserializeObject(jsonObj["content"].ToString());
				foreach (var item in ff["vacancies"])
				{
					vacancyList.Add(new VacancyObject
					{
						ImageUrl = item["ImageUrl"].ToString(),
						Contact = item["Contact"].ToString(),
						Position = item["Position"].ToString(),
						Description = item["Description"].ToString()
					});
				}
				vacancyCarouselList.ItemsSource = vacancyList;
				// Example: an empty "vacancies" array adds nothing, hides the carousel and shows
				// NoVacancyLabel.
				if (ff["vacancies"].Count() < 1)
				{
					vacancyCarouselList.IsVisible = false;
					NoVacancyLabel.IsVisible = true;
				}
				else {
					vacancyCarouselList.IsVisible = true;
					NoVacancyLabel.IsVisible = false;
				}
			}
			}
			catch (Exception)
			{
			}
		}

		public void OpenSearchCommand(object sender, EventArgs args)
		{
			Navigation.PushAsync(new Search(SearchValue.Text));
		}
		void Login_Pressed(System.Object sender, System.EventArgs e)
		{
			Navigation.PushAsync(new Views.Tablet.LogInSignUp(0));
		}
		void Signup_Pressed(System.Object sender, System.EventArgs e)
		{
			Navigation.PushAsync(new Views.Tablet.LogInSignUp(1));
		}
		private bool CheckIfUserLoggedIn()
		{
			// Only the presence of the "UserData" key counts as logged in; its value is not read.
			if (Preferences.ContainsKey("UserData"))
			{
				LoginSignupGrid.IsVisible = false;
				Searcher.IsVisible = true;
				return true;
			}
			LoginSignupGrid.IsVisible = true;
			Searcher.IsVisible = false;
			return false;
		}
		public class VacancyObject {
			public String ImageUrl { get; set; }
			public String Contact { get; set; }
			public String Position { get; set; }
			public String Description { get; set; }
		}
	}
}
