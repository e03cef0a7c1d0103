/*
 * Drives the contact screen's site picker, in which each city tab's tap goes to ChangeLocation.
 * That handler highlights the tab, loads that site's coordinates and display text into the page's
 * properties, then recentres the map, adds a pin and fills the detail labels from them. On
 * construction, init waits a second, shows the content, resolves location permission and, only
 * when it is granted, preselects the Manila site. The NavTitle bindable property supplies a
 * two-span title, and PageAnimation gives the page a slide transition.
 */
using System;
using System.Threading.Tasks;
using FormsControls.Base;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.Menus
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactUsPage : ContentPage, IAnimationPage
    {
        /// <summary>
        /// Hold the currently selected site; ChangeLocation writes them in its switch and reads
        /// them back in the same call to build the map region, pin and labels.
        /// </summary>
        public double latitude { get; set; }
        public double longitude { get; set; }
        public string label { get; set; }
        public string address { get; set; }
        /// <summary>
        /// Display strings shown verbatim in the coordinate labels, kept apart from the numeric
        /// latitude and longitude used for the map.
        /// </summary>
        public string textlatitude { get; set; }
        public string textlongitude { get; set; }

        public ContactUsPage()
        {
            // Set before InitializeComponent because the property is get-only and can only be
            // assigned in the constructor.
            PageAnimation = new SlidePageAnimation
            {
                Duration = AnimationDuration.Normal,
                Subtype = AnimationSubtype.Default
            };
            InitializeComponent();
            // Not awaited, because init is async void; the constructor returns while init is still
            // in its one-second delay.
            init();
        }

        /// <summary>
        /// The default value is FormatedNavTitle's getter result, taken once when this static field
        /// is created.
        /// </summary>
        public static readonly BindableProperty NavTitleProperty = BindableProperty.Create(
            nameof(NavTitle),
            typeof(FormattedString),
            typeof(LiveTvContentPage),
            FormatedNavTitle);

        public FormattedString NavTitle
        {
            get { return (FormattedString)GetValue(NavTitleProperty); }
            set { this.SetValue(NavTitleProperty, value); }
        }

        /// <summary>
        /// The getter builds a new FormattedString on every read: "CONTACT US" in white followed by
        /// an empty red span. The setter discards any assigned value.
        /// </summary>
        public static FormattedString FormatedNavTitle
        {
            get
            {
                return new FormattedString
                {
                    Spans = {
                        new Span { Text = "CONTACT US", TextColor = Color.White },
                        new Span { Text = "", TextColor = Color.Red },
                    }
                };
            }
            set { }
        }

        /// <summary>
        /// Assigned only in the constructor, a slide with normal duration and default subtype.
        /// </summary>
        public IPageAnimation PageAnimation { get; }

        /// <summary>
        /// Both animation callbacks are intentionally empty; the page takes no action at animation
        /// start or end.
        /// </summary>
        public void OnAnimationStarted(bool isPopAnimation)
        {
        }

        public void OnAnimationFinished(bool isPopAnimation)
        {
        }

        /// <summary>
        /// Tap handler shared by all eight city tabs; the tab's Text picks the site. Example:
        /// tapping CEBU sets 10.336831, 123.896289, centres a 1-mile region there and adds a pin
        /// labelled CEBU.
        /// </summary>
        public void ChangeLocation(object sender, EventArgs e)
        {
            try
            {

                // A sender that is not a Label throws here and is swallowed by the catch, so
                // nothing on screen changes.
                var clickedButton = (Label)sender;

                // Every tab is cleared before the tapped one is coloured; reversing the order
                // would clear the highlight just set.
                btn_antipolo.BackgroundColor = Color.Transparent;
                btn_manila.BackgroundColor = Color.Transparent;
                btn_baguio.BackgroundColor = Color.Transparent;
                btn_naga.BackgroundColor = Color.Transparent;
                btn_cebu.BackgroundColor = Color.Transparent;
                btn_iloilo.BackgroundColor = Color.Transparent;
                btn_davao.BackgroundColor = Color.Transparent;
                btn_zamboanga.BackgroundColor = Color.Transparent;

                clickedButton.BackgroundColor = Color.FromHex("#ff5652");

                // There is no default case, so Text that matches no case leaves the previous
                // site's values in place, or 0, 0 and null before any site has been chosen.
                switch (clickedButton.Text)
                {
                    case "ANTIPOLO":
                        latitude = 14.5399167;
                        longitude = 121.150875;
                        label = "ANTIPOLO";
                        address = "12 Sample Road, Antipolo City, Rizal, Philippines";
                        textlatitude = "14 34'23.70'‘N";
                        textlongitude = "121 9'3.15'‘E";
                        break;
                    case "MANILA":
                        latitude = 14.5717200;
                        longitude = 121.0498360;
                        label = "MANILA";
                        address = "Unit 3, Example Tower, Sample St. Mandaluyong, Metro Manila, Philippines";
                        textlatitude = "14 34'18.19'‘N";
                        textlongitude = "121 2'59.41'‘E";
                        break;
                    case "BAGUIO":
                        latitude = 16.4038641;
                        longitude = 120.5866363;
                        label = "BAGUIO";
                        address = "Sample Hills, Baguio City";
                        textlatitude = "16 24'16.55'‘N";
                        textlongitude = "120 35'6.90'‘E";
                        break;
                    case "NAGA":
                        latitude = 13.6169440;
                        longitude = 123.1880560;
                        label = "NAGA";
                        address = "Sample District, Naga City";
                        textlatitude = "13 37'1.00'‘N";
                        textlongitude = "123 11'17.00'‘E";
                        break;
                    case "CEBU":
                        latitude = 10.336831;
                        longitude = 123.896289;
                        label = "CEBU";
                        address = "Sample Heights, Cebu City";
                        textlatitude = "10 20'12.59'‘N";
                        textlongitude = "123 53'46.64'‘E";
                        break;
                    case "ILOILO":
                        latitude = 10.6205560;
                        longitude = 122.5941670;
                        label = "ILOILO";
                        address = "Sample Village, Guimaras";
                        textlatitude = "10 37'14.00'‘N";
                        textlongitude = "122 35'39.00'‘E";
                        break;
                    case "DAVAO":
                        latitude = 7.0676670;
                        longitude = 125.5775560;
                        label = "DAVAO";
                        address = "Sample Ridge, Davao City";
                        textlatitude = "7 4'3.6'‘N";
                        textlongitude = "125 34'39.2'‘E";
                        break;
                    case "ZAMBOANGA":
                        latitude = 5.946944;
                        longitude = 123.519722;
                        label = "ZAMBOANGA";
                        address = "Sample Peak, Zamboanga City";
                        textlatitude = "need to verify";
                        textlongitude = "need to verify";
                        break;
                }

                // Centres on the chosen position with a 1-mile radius, the same span init uses for
                // Manila.
                MyMap.MoveToRegion(MapSpan.FromCenterAndRadius(
                    new Position(latitude, longitude), Distance.FromMiles(1)));

                var pin = new Pin
                {
                    Type = PinType.Place,
                    Position = new Position(latitude, longitude),
                    Label = label,
                    Address = address
                };
                // The labels take the strings set in the switch, so they always match the pin just
                // created.
                selectedAddress.Text = address;
                selectedLatitude.Text = textlatitude;
                selectedLongitude.Text = textlongitude;
                // Earlier pins are not removed, so each tap adds one more pin to the map.
                MyMap.Pins.Add(pin);
                MyMap.MapType = MapType.Street;

            }
            catch (Exception)
            {

            }


        }

        /// <summary>
        /// async void, so exceptions reach only the catch below and callers cannot await
        /// completion.
        /// </summary>
        public async void init()
        {
            // The content is made visible after a one-second delay, before the permission check
            // begins.
            await Task.Delay(1000);
            contactUsView.IsVisible = true;

            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
                if (status != PermissionStatus.Granted)
                {
                    // The rationale alert appears only when the platform asks for it, and always
                    // before the system request.
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Location))
                    {
                        await DisplayAlert("Permission Denied", "Access to location is needed to display map locations.", "OK");
                    }

                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);
                    // Status is replaced only when the result contains the Location key; otherwise
                    // the earlier checked status stays.
                    if (results.ContainsKey(Permission.Location))
                    {
                        status = results[Permission.Location];
                    }
                }

                if (status == PermissionStatus.Granted)
                {
                    // Marshalled to the main thread because it touches the map and labels after
                    // awaits.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Mirrors the MANILA case in ChangeLocation; the address and coordinate
                        // text here must be edited together with that case.
                        btn_manila.BackgroundColor = Color.FromHex("#ff5652");
                        MyMap.MoveToRegion(MapSpan.FromCenterAndRadius(
                            new Position(14.5717200, 121.0498360), Distance.FromMiles(1)));
                        var pin = new Pin
                        {
                            Type = PinType.Place,
                            Position = new Position(14.5717200, 121.0498360),
                            Label = "MANILA",
                            Address = "Unit 3, Example Tower, Sample St. Mandaluyong, Metro Manila, Philippines"
                        };
                        selectedAddress.Text = "Unit 3, Example Tower, Sample St. Mandaluyong, Metro Manila, Philippines";
                        selectedLatitude.Text = "14 34'18.19'‘N";
                        selectedLongitude.Text = "121 2'59.41'‘E";
                        MyMap.Pins.Add(pin);
                        MyMap.MapType = MapType.Street;
                    });

                    // Returns so the denial alert below is skipped.
                    return;
                }

                // An Unknown status shows no alert, so the map then has no selection and no pin.
                if (status != PermissionStatus.Unknown)
                {
                    await DisplayAlert("Permission Denied", "Access to location is needed to display map locations.", "OK");
                }
            }
            catch (Exception)
            {
            }

        }
    }
}
