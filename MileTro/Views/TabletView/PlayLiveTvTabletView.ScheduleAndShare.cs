/*
 * Fills and switches a seven-day programme schedule for the live channel page, and shares the
 * channel link. LoadSchedule highlights today's tab and shows its grid. It then parses the
 * channel's Description as JSON and rebuilds each day's two-column grid from the lists under the
 * keys mon through sun. OnSwitchDays, driven by the day labels' tap recognizers, shows one of the
 * seven grids and highlights the matching label. OnShareVideoLink opens the system share sheet for
 * the channel URL, then reports the share to the analytics service using a value from the same
 * Description JSON. LoadSchedule and OnShareVideoLink both read liveTvContentDetails, so it must
 * be set before either runs.
 */
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.TabletView
{
	public partial class PlayLiveTvTabletView : ContentPage
	{
		/// <summary>
		/// Must run after liveTvContentDetails is assigned, because its Description is parsed as
		/// JSON. A Description that is not JSON makes JObject.Parse throw after today's tab has
		/// been highlighted but before any grid is cleared or rebuilt.
		/// </summary>
		public async System.Threading.Tasks.Task LoadSchedule()
		{
			DateTime today = DateTime.Now;
			// DayOfWeek casts to 0 for Sunday through 6 for Saturday, so a Wednesday gives 3 and
			// selects wedSched and the wednesday label. Only the matching grid is made visible
			// here; the other grids keep whatever visibility they already had. The highlight
			// colour is the same one OnSwitchDays uses.
			var day = (int)today.DayOfWeek;
			switch (day)
			{
				case 0:
					sunSched.IsVisible = true;
					sunday.BackgroundColor = Color.FromHex("#e91d5a");
					break;
				case 1:
					monSched.IsVisible = true;
					monday.BackgroundColor = Color.FromHex("#e91d5a");
					break;
				case 2:
					tueSched.IsVisible = true;
					tuesday.BackgroundColor = Color.FromHex("#e91d5a");
					break;
				case 3:
					wedSched.IsVisible = true;
					wednesday.BackgroundColor = Color.FromHex("#e91d5a");
					break;
				case 4:
					thuSched.IsVisible = true;
					thursday.BackgroundColor = Color.FromHex("#e91d5a");
					break;
				case 5:
					friSched.IsVisible = true;
					friday.BackgroundColor = Color.FromHex("#e91d5a");
					break;
				case 6:
					satSched.IsVisible = true;
					saturday.BackgroundColor = Color.FromHex("#e91d5a");
					break;
				default:
					monSched.IsVisible = true;
					monday.BackgroundColor = Color.FromHex("#e91d5a");
					break;
			}
			// Expected shape: an object whose keys mon, tue, wed, thu, fri, sat and sun each hold
			// a list of "left|right" strings. Other keys, such as the ga value read when sharing,
			// are ignored here.
			var jsonSchedule = Newtonsoft.Json.Linq.JObject.Parse(liveTvContentDetails.Description);

			// Every grid loses both its rows and its children before refilling, so calling
			// LoadSchedule again replaces the schedule instead of appending a second copy. A day
			// whose key is absent ends up as an empty grid.
			monSched.RowDefinitions.Clear();
			monSched.Children.Clear();

			tueSched.RowDefinitions.Clear();
			tueSched.Children.Clear();

			wedSched.RowDefinitions.Clear();
			wedSched.Children.Clear();

			thuSched.RowDefinitions.Clear();
			thuSched.Children.Clear();

			friSched.RowDefinitions.Clear();
			friSched.Children.Clear();

			satSched.RowDefinitions.Clear();
			satSched.Children.Clear();

			sunSched.RowDefinitions.Clear();
			sunSched.Children.Clear();

			// The null check skips a day whose key is missing. The tue to sun blocks below repeat
			// this exact pattern, each against its own grid and key.
			if (jsonSchedule["mon"] != null)
			{
				foreach (var schedMon in jsonSchedule["mon"])
				{

					// The row index is read before the new RowDefinition is added, so it always
					// equals the index of the row about to be appended: the first entry lands in
					// row 0, the second in row 1, and so on.
					var row = monSched.RowDefinitions.Count();
					// Each entry is split on '|' and must contain at least one '|' for info[1] to
					// exist. For "20:00|Evening News", info[0] is "20:00" and goes in column 0 in
					// white, and info[1] is "Evening News" and goes in column 1 in grey. Text
					// after a second '|' is not shown.
					string[] info = schedMon.ToString().Split('|');
					// Auto height lets each row size itself to its taller label instead of sharing
					// the grid's space evenly.
					monSched.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

					monSched.Children.Add(new Label
					{
						Text = info[0],
						TextColor = Color.White,
						FontSize = 14,
						Style = (Style)Application.Current.Resources["CenturyGothic"]
					}, 0, row);

					monSched.Children.Add(new Label
					{
						Text = info[1],
						TextColor = Color.Gray,
						FontSize = 14,
						Style = (Style)Application.Current.Resources["CenturyGothic"]
					}, 1, row);
				}
			}

			if (jsonSchedule["tue"] != null)
			{
				foreach (var schedTue in jsonSchedule["tue"])
				{
					var row = tueSched.RowDefinitions.Count();
					string[] info = schedTue.ToString().Split('|');
					tueSched.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

					tueSched.Children.Add(new Label
					{
						Text = info[0],
						TextColor = Color.White,
						FontSize = 14,
						Style = (Style)Application.Current.Resources["CenturyGothic"]
					}, 0, row);

					tueSched.Children.Add(new Label
					{
						Text = info[1],
						TextColor = Color.Gray,
						FontSize = 14,
						Style = (Style)Application.Current.Resources["CenturyGothic"]
					}, 1, row);
				}
			}

			if (jsonSchedule["wed"] != null)
			{
				foreach (var schedWed in jsonSchedule["wed"])
				{
					var row = wedSched.RowDefinitions.Count();
					string[] info = schedWed.ToString().Split('|');
					wedSched.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

					wedSched.Children.Add(new Label
					{
						Text = info[0],
						TextColor = Color.White,
						FontSize = 14,
						Style = (Style)Application.Current.Resources["CenturyGothic"]
					}, 0, row);

					wedSched.Children.Add(new Label
					{
						Text = info[1],
						TextColor = Color.Gray,
						FontSize = 14,
						Style = (Style)Application.Current.Resources["CenturyGothic"]
					}, 1, row);
				}
			}

			if (jsonSchedule["thu"] != null)
			{
				foreach (var schedThu in jsonSchedule["thu"])
				{
					var row = thuSched.RowDefinitions.Count();
					string[] info = schedThu.ToString().Split('|');
					thuSched.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

					thuSched.Children.Add(new Label
					{
						Text = info[0],
						TextColor = Color.White,
						FontSize = 14,
						Style = (Style)Application.Current.Resources["CenturyGothic"]
					}, 0, row);

					thuSched.Children.Add(new Label
					{
						Text = info[1],
						TextColor = Color.Gray,
						FontSize = 14,
						Style = (Style)Application.Current.Resources["CenturyGothic"]
					}, 1, row);
				}
			}

			if (jsonSchedule["fri"] != null)
			{
				foreach (var schedFri in jsonSchedule["fri"])
				{
					var row = friSched.RowDefinitions.Count();
					string[] info = schedFri.ToString().Split('|');
					friSched.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

					friSched.Children.Add(new Label
					{
						Text = info[0],
						TextColor = Color.White,
						FontSize = 14,
						Style = (Style)Application.Current.Resources["CenturyGothic"]
					}, 0, row);

					friSched.Children.Add(new Label
					{
						Text = info[1],
						TextColor = Color.Gray,
						FontSize = 14,
						Style = (Style)Application.Current.Resources["CenturyGothic"]
					}, 1, row);
				}
			}

			if (jsonSchedule["sat"] != null)
			{
				foreach (var schedSat in jsonSchedule["sat"])
				{
					var row = satSched.RowDefinitions.Count();
					string[] info = schedSat.ToString().Split('|');
					satSched.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

					satSched.Children.Add(new Label
					{
						Text = info[0],
						TextColor = Color.White,
						FontSize = 14,
						Style = (Style)Application.Current.Resources["CenturyGothic"]
					}, 0, row);

					satSched.Children.Add(new Label
					{
						Text = info[1],
						TextColor = Color.Gray,
						FontSize = 14,
						Style = (Style)Application.Current.Resources["CenturyGothic"]
					}, 1, row);
				}
			}

			if (jsonSchedule["sun"] != null)
			{
				foreach (var schedSun in jsonSchedule["sun"])
				{
					var row = sunSched.RowDefinitions.Count();
					string[] info = schedSun.ToString().Split('|');
					sunSched.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

					sunSched.Children.Add(new Label
					{
						Text = info[0],
						TextColor = Color.White,
						FontSize = 14,
						Style = (Style)Application.Current.Resources["CenturyGothic"]
					}, 0, row);

					sunSched.Children.Add(new Label
					{
						Text = info[1],
						TextColor = Color.Gray,
						FontSize = 14,
						Style = (Style)Application.Current.Resources["CenturyGothic"]
					}, 1, row);
				}
			}
		}

		/// <summary>
		/// Tap handler for the day labels. The day code comes from the CommandParameter of the
		/// label's first gesture recognizer, not from the label text, so that recognizer must be a
		/// TapGestureRecognizer carrying Mon, Tue, Wed, Thu, Fri, Sat or Sun. Matching is
		/// case-sensitive, and any other value leaves the current selection unchanged.
		/// </summary>
		public void OnSwitchDays(object sender, EventArgs e)
		{
			var control = sender as Label;
			string day = ((TapGestureRecognizer)control.GestureRecognizers[0]).CommandParameter as string;
			switch(day)
			{
				// Every case sets all seven grids and all seven labels, so the result never
				// depends on the previous selection: one grid is visible and one label
				// highlighted, while the rest are hidden and white.
				case "Mon":
					monSched.IsVisible = true;
					tueSched.IsVisible = false;
					wedSched.IsVisible = false;
					thuSched.IsVisible = false;
					friSched.IsVisible = false;
					satSched.IsVisible = false;
					sunSched.IsVisible = false;

					monday.BackgroundColor = Color.FromHex("#e91d5a");
					tuesday.BackgroundColor = Color.White;
					wednesday.BackgroundColor = Color.White;
					thursday.BackgroundColor = Color.White;
					friday.BackgroundColor = Color.White;
					saturday.BackgroundColor = Color.White;
					sunday.BackgroundColor = Color.White;
					break;
				case "Tue":
					monSched.IsVisible = false;
					tueSched.IsVisible = true;
					wedSched.IsVisible = false;
					thuSched.IsVisible = false;
					friSched.IsVisible = false;
					satSched.IsVisible = false;
					sunSched.IsVisible = false;

					monday.BackgroundColor = Color.White;
					tuesday.BackgroundColor = Color.FromHex("#e91d5a");
					wednesday.BackgroundColor = Color.White;
					thursday.BackgroundColor = Color.White;
					friday.BackgroundColor = Color.White;
					saturday.BackgroundColor = Color.White;
					sunday.BackgroundColor = Color.White;
					break;
				case "Wed":
					monSched.IsVisible = false;
					tueSched.IsVisible = false;
					wedSched.IsVisible = true;
					thuSched.IsVisible = false;
					friSched.IsVisible = false;
					satSched.IsVisible = false;
					sunSched.IsVisible = false;

					monday.BackgroundColor = Color.White;
					tuesday.BackgroundColor = Color.White;
					wednesday.BackgroundColor = Color.FromHex("#e91d5a");
					thursday.BackgroundColor = Color.White;
					friday.BackgroundColor = Color.White;
					saturday.BackgroundColor = Color.White;
					sunday.BackgroundColor = Color.White;
					break;
				case "Thu":
					monSched.IsVisible = false;
					tueSched.IsVisible = false;
					wedSched.IsVisible = false;
					thuSched.IsVisible = true;
					friSched.IsVisible = false;
					satSched.IsVisible = false;
					sunSched.IsVisible = false;

					monday.BackgroundColor = Color.White;
					tuesday.BackgroundColor = Color.White;
					wednesday.BackgroundColor = Color.White;
					thursday.BackgroundColor = Color.FromHex("#e91d5a");
					friday.BackgroundColor = Color.White;
					saturday.BackgroundColor = Color.White;
					sunday.BackgroundColor = Color.White;
					break;
				case "Fri":
					monSched.IsVisible = false;
					tueSched.IsVisible = false;
					wedSched.IsVisible = false;
					thuSched.IsVisible = false;
					friSched.IsVisible = true;
					satSched.IsVisible = false;
					sunSched.IsVisible = false;

					monday.BackgroundColor = Color.White;
					tuesday.BackgroundColor = Color.White;
					wednesday.BackgroundColor = Color.White;
					thursday.BackgroundColor = Color.White;
					friday.BackgroundColor = Color.FromHex("#e91d5a");
					saturday.BackgroundColor = Color.White;
					sunday.BackgroundColor = Color.White;
					break;
				case "Sat":
					monSched.IsVisible = false;
					tueSched.IsVisible = false;
					wedSched.IsVisible = false;
					thuSched.IsVisible = false;
					friSched.IsVisible = false;
					satSched.IsVisible = true;
					sunSched.IsVisible = false;

					monday.BackgroundColor = Color.White;
					tuesday.BackgroundColor = Color.White;
					wednesday.BackgroundColor = Color.White;
					thursday.BackgroundColor = Color.White;
					friday.BackgroundColor = Color.White;
					saturday.BackgroundColor = Color.FromHex("#e91d5a");
					sunday.BackgroundColor = Color.White;
					break;
				case "Sun":
					monSched.IsVisible = false;
					tueSched.IsVisible = false;
					wedSched.IsVisible = false;
					thuSched.IsVisible = false;
					friSched.IsVisible = false;
					satSched.IsVisible = false;
					sunSched.IsVisible = true;

					monday.BackgroundColor = Color.White;
					tuesday.BackgroundColor = Color.White;
					wednesday.BackgroundColor = Color.White;
					thursday.BackgroundColor = Color.White;
					friday.BackgroundColor = Color.White;
					saturday.BackgroundColor = Color.White;
					sunday.BackgroundColor = Color.FromHex("#e91d5a");
					break;
			}
		}

		/// <summary>
		/// Shares the channel page link and then logs the share. The tracking calls run only after
		/// Share.RequestAsync returns, and they parse Description again, so Description must
		/// contain a ga key.
		/// </summary>
		async void OnShareVideoLink(object sender, EventArgs e)
		{
			var shareTVLinkRequest = new ShareTextRequest();
			// A zero-size anchor rectangle placed 200 units left of the page's horizontal centre,
			// at its vertical centre; on a 1024 by 768 page that gives (312, 384, 0, 0). Platforms
			// that show the share sheet as a popover use it as the anchor point.
			shareTVLinkRequest.PresentationSourceBounds = new System.Drawing.Rectangle(
						(int)Application.Current.MainPage.Width / 2 - 200,
						(int)Application.Current.MainPage.Height / 2,
						0,
						0);
			shareTVLinkRequest.Text = "You should check out our Mobile App in Google Playstore and Appstore!";
			// The link is App.beamlink followed by /channel/ and the channel permalink; a
			// permalink of news gives beamlink + "/channel/news".
			shareTVLinkRequest.Uri = App.beamlink + "/channel/" + liveTvContentDetails.Permalink;
			shareTVLinkRequest.Title = "Example Channel App";
			await Share.RequestAsync(shareTVLinkRequest);
			// The "{}" default means a missing UserData preference parses to an empty object, so
			// Email is null and the null-conditional chain falls back to an empty string.
			var UserData = Newtonsoft.Json.JsonConvert.DeserializeObject(Xamarin.Essentials.Preferences.Get("UserData", "{}")) as Newtonsoft.Json.Linq.JContainer;
			var description = Newtonsoft.Json.Linq.JObject.Parse(liveTvContentDetails.Description);
			var option = description["ga"].ToString();
			// Two events are sent with the same action and channel name; the multi-event call also
			// carries the ga value taken from the Description.
			DependencyService.Get<App.IGAService>().Track_App_Event("Share", liveTvContentDetails.LiveChannelName, UserData?["Email"]?.ToString() ?? string.Empty);
			DependencyService.Get<App.IGAService>().Track_Multi_App_Event("Share", liveTvContentDetails.LiveChannelName, UserData?["Email"]?.ToString() ?? string.Empty, option);
		}
	}
}
