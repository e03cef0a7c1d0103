/*
 * Backs the job-vacancy page. The constructor creates the empty vacancy collection and the slide
 * animation, loads the XAML, and then starts GetPageDetails without awaiting it. GetPageDetails
 * fetches the join-us static page and turns each entry of its "vacancies" array into a
 * VacancyObject. It then gives the collection to the carousel and shows either the carousel or the
 * no-vacancy label. The page is its own binding context.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FormsControls.Base;

namespace MileTro.Views.Menus
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JoinUsPage : ContentPage, IAnimationPage
    {
        /// <summary>
        /// The default value is read once, when the property is registered, so every page starts
        /// with that same FormattedString instance.
        /// </summary>
        public static readonly BindableProperty NavTitleProperty =
            BindableProperty.Create(propertyName: nameof(NavTitle),
                returnType: typeof(FormattedString),
                declaringType: typeof(LiveTvContentPage),
                defaultValue: FormatedNavTitle,
                defaultBindingMode: BindingMode.OneWay);

        public FormattedString NavTitle
        {
            get { return (FormattedString)this.GetValue(NavTitleProperty); }
            set { SetValue(NavTitleProperty, value); }
        }

        /// <summary>
        /// Builds a new two-span title on each read: a white "JOIN US" followed by an empty red
        /// span. Assignments are ignored.
        /// </summary>
        public static FormattedString FormatedNavTitle
        {
            get
            {
                FormattedString MyNavTitle = new FormattedString()
                {
                    Spans =
                    {
                        new Span(){
                            Text = "JOIN US",
                            TextColor = Color.White
                        },
                        new Span(){
                            Text = "",
                            TextColor = Color.Red
                        }
                    }
                };
                return MyNavTitle;
            }
            set
            {
            }
        }

        /// <summary>
        /// Starts empty, is filled only by GetPageDetails, and serves as the carousel's items
        /// source.
        /// </summary>
        ObservableCollection<VacancyObject> vacancyList;

        public IPageAnimation PageAnimation { get; }

        /// <summary>
        /// One carousel card. The item template binds each property by its name.
        /// </summary>
        public class VacancyObject{

            public string ImageUrl{ get; set; }
            public string Contact { get; set; }
            public string Position { get; set; }
            public string Description { get; set; }

        }

        public void OnAnimationStarted(bool isPopAnimation)
        {
            
        }

        public void OnAnimationFinished(bool isPopAnimation)
        {
            
        }

        public JoinUsPage()
        {
            vacancyList = new ObservableCollection<VacancyObject>();
            PageAnimation = new SlidePageAnimation() { Duration = AnimationDuration.Medium, Subtype = AnimationSubtype.Default };
            // Must run before GetPageDetails, which uses vacancyCarouselList and NoVacancyLabel,
            // both created here.
            InitializeComponent();
            // Not awaited, so the constructor returns while the request is still running and the
            // cards appear later.
            GetPageDetails();
            BindingContext = this;
        }

        async void GetPageDetails()
        {
            // Only a success status is handled. Any other response leaves the carousel empty and
            // both views at their XAML visibility.
            HttpResponseMessage response;
            try
            {
                response = await App.hTTPClient.GetAsync(new Uri(App.apiLink+ "/content/get-static-pages?permalink=join-us"));
            }
            catch (HttpRequestException)
            {
                return;
            }
            catch (OperationCanceledException)
            {
                return;
            }
            if(response.IsSuccessStatusCode)
            {
                string responseString = await response.Content.ReadAsStringAsync();
                JObject json = JObject.Parse(responseString);
                // The text of the "content" value is parsed again as JSON to reach the "vacancies"
                // array.
                var contents = JsonConvert.DeserializeObject(json["content"].ToString()) as JContainer;
                // Each node needs ImageUrl, Contact, Position and Description keys, and their
                // values are copied as strings.
                foreach (JToken node in contents["vacancies"])
                {
                    vacancyList.Add(new VacancyObject()
                    {
                        ImageUrl = node["ImageUrl"].ToString(),
                        Contact = node["Contact"].ToString(),
                        Position = node["Position"].ToString(),
                        Description = node["Description"].ToString()
                    });
                }
                vacancyCarouselList.ItemsSource = vacancyList;
                // An empty array, for example [], hides the carousel and shows the label. One or
                // more entries does the reverse.
                if (contents["vacancies"].Count() < 1)
                {
                    vacancyCarouselList.IsVisible = false;
                    NoVacancyLabel.IsVisible = true;
                }
                else
                {
                    vacancyCarouselList.IsVisible = true;
                    NoVacancyLabel.IsVisible = false;
                }
            }

        }
    }
}
