/*
 * Loads update articles from the app's API when the page is built and lists them in a list view;
 * tapping one opens a modal detail page. The constructor sets the slide animation, builds the
 * XAML, starts the fetch and wires the selection handler. The fetch fills a shared observable
 * collection of the nested Articles type, then hands it to the list view as its source.
 */
using FormsControls.Base;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.Menus
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdatePage : ContentPage, IAnimationPage
    {
        public static readonly BindableProperty NavTitleProperty =
        BindableProperty.Create("NavTitle", typeof(FormattedString), typeof(LiveTvContentPage),
            FormatedNavTitle);

        public FormattedString NavTitle
        {
            get { return (FormattedString)GetValue(NavTitleProperty); }
            set { SetValue(NavTitleProperty, value); }
        }

        /// <summary>
        /// Each get builds a new two-span title, and this value is also the default for
        /// NavTitleProperty.
        /// </summary>
        public static FormattedString FormatedNavTitle
        {
            get
            {
                return new FormattedString
                {
                    Spans =
            {
                new Span
                {
                    Text = "UPDATE",
                    TextColor = Color.White
                },
                new Span
                {
                    Text = "",
                    TextColor = Color.Red
                }
            }
                };
            }

            set
            {
            }
        }

        ObservableCollection<Articles> articles_list;

        public UpdatePage()
        {
            articles_list = new ObservableCollection<Articles>();
            PageAnimation = new SlidePageAnimation()
            {
                Duration = AnimationDuration.Short,
                Subtype = AnimationSubtype.Default
            };
            InitializeComponent();
            // GetPageDetails is async void and not awaited, so the constructor goes on at once and
            // the list fills in later.
            GetPageDetails();

            articleListView.ItemSelected += async (sender, e) =>
            {
                // Setting SelectedItem to null below raises ItemSelected again with a null item,
                // and this return ends that second call.
                if (e.SelectedItem == null) { return; }

                var title = (e.SelectedItem as Articles).Title;
                // Turns the newlines made at load time back into <br>, so "a<br>b" shown as "a\nb"
                // reaches the detail page as "a<br>b".
                var description = (e.SelectedItem as Articles).Description.Replace("\n", "<br>");
                var date = (e.SelectedItem as Articles).Date;
                var source = (e.SelectedItem as Articles).Source;
                var publisher = (e.SelectedItem as Articles).Publisher;
                var image = (e.SelectedItem as Articles).Image;
                ((ListView)sender).SelectedItem = null;
                await Navigation.PushModalAsync(new UpdateContentPage(image, title, description, date, source, publisher));
            };

            BindingContext = this;
        }

        public FormsControls.Base.IPageAnimation PageAnimation { get; }

        public void OnAnimationStarted(bool isPopAnimation)
        {
        }

        public void OnAnimationFinished(bool isPopAnimation)
        {
        }

        public class Articles
        {
            public string Image { get; set; }

            public string Description { get; set; }

            public string Title { get; set; }

            public string Publisher { get; set; }

            public string Date { get; set; }

            public string Source { get; set; }
        }

        async void GetPageDetails()
        {
            try
            {
            // The request asks for the static page whose permalink is "update".
            var res = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-static-pages?permalink=update"));
            if (res.IsSuccessStatusCode)
            {
                var content = await res.Content.ReadAsStringAsync();
                var jobj = JObject.Parse(content);
                // The "content" field holds JSON as text, so it is parsed a second time to reach
                // the "articles" array.
                var pages = (JContainer)JsonConvert.DeserializeObject(jobj["content"].ToString());

                // Clearing first keeps a repeated fetch from adding the same articles twice.
                articles_list.Clear();
                foreach (var page in pages["articles"])
                {
                    // A missing key makes ToString throw, and the catch below ends the loop; on a
                    // first load ItemsSource then stays unset.
                    articles_list.Add(new Articles()
                    {
                        Image = page["Image"].ToString(),
                        Description = page["Description"].ToString().Replace("<br>", "\n")
                        .Replace("&lt;br&gt;", "\n"),
                        Title = page["Title"].ToString(),
                        Publisher = page["Publisher"].ToString(),
                        Date = page["Date"].ToString(),
                        Source = page["Source"].ToString(),
                    });
                }
                // Only a successful response with fully parsed articles gets this far.
                articleListView.ItemsSource = articles_list;
            }
            }
            catch (Exception)
            {
            }
        }
    }
}
