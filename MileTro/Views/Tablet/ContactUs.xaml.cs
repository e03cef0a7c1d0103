/*
 * Drives a tablet contact page that shows office locations on a map. The constructor sets a slide
 * animation, builds the XAML, switches between the login controls and the search controls based on
 * stored preferences, and starts init without awaiting it. After a one-second delay, init reveals
 * the contact view and asks for location permission. If permission is granted, it preselects the
 * Manila entry on the map. After that, each tapped location label goes through ChangeLocation,
 * which fills the public location properties from a fixed table and pushes them into the map pin
 * and the detail labels.
 */
using MileTro.Views.Tablet;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Syncfusion.XForms.TextInputLayout;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.Tablet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactUs : ContentPage, FormsControls.Base.IAnimationPage
    {
        /// <summary>
        /// Latitude, longitude, label and address hold the currently chosen location. They stay at
        /// 0 and null until ChangeLocation matches a label, because init writes straight to the
        /// controls instead of to these properties.
        /// </summary>
        public double latitude { get; set; }
        public double longitude { get; set; }
        public string label { get; set; }
        public string address { get; set; }
        /// <summary>
        /// Display strings for the coordinates, copied as they are into selectedLatitude and
        /// selectedLongitude.
        /// </summary>
        public string textlatitude { get; set; }
        public string textlongitude { get; set; }
        public ContactUs()
        {
            // PageAnimation is get-only, so it can only be assigned here in the constructor. It is
            // set before InitializeComponent runs.
            PageAnimation = new FormsControls.Base.SlidePageAnimation()
            {
                Duration = FormsControls.Base.AnimationDuration.Medium,
                Subtype = FormsControls.Base.AnimationSubtype.Default,
            };
            InitializeComponent();
            // Must run after InitializeComponent, because it touches LoginSignupGrid and Searcher,
            // which the XAML creates.
            CheckIfUserLoggedIn();
            // init is async void and is not awaited, so the constructor returns before the delay
            // and the permission check finish.
            init();

        }

        #region -- page animations --
        /// <summary>
        /// Exposed through IAnimationPage. The two callbacks below do nothing.
        /// </summary>
        public FormsControls.Base.IPageAnimation PageAnimation { get; }

        public void OnAnimationStarted(bool isPopAnimation) { }

        public void OnAnimationFinished(bool isPopAnimation) { }
        #endregion

        /// <summary>
        /// Handler for the location labels. The sender must be a Label whose Text is one of the
        /// eight upper-case names in the switch. If the sender is not a Label, the highlights are
        /// still cleared, but setting its background throws. The catch swallows that exception and
        /// only the finally block takes effect.
        /// </summary>
        public void ChangeLocation(object sender, EventArgs e)
        {

            try
            {
                var labelSender = sender as Label;
                // Clears the highlight on all eight location labels so that only the tapped one
                // keeps the highlight colour.
                btn_antipolo.BackgroundColor = Color.Transparent;
                btn_manila.BackgroundColor = Color.Transparent;
                btn_baguio.BackgroundColor = Color.Transparent;
                btn_naga.BackgroundColor = Color.Transparent;
                btn_cebu.BackgroundColor = Color.Transparent;
                btn_iloilo.BackgroundColor = Color.Transparent;
                btn_davao.BackgroundColor = Color.Transparent;
                btn_zamboanga.BackgroundColor = Color.Transparent;
                labelSender.BackgroundColor = Color.FromHex("#ff5652");
                string locationString = labelSender.Text;
                // Matching is exact and case-sensitive. Text that matches no case leaves the
                // previous location values in place, so the map reuses the last selection, or 0,0
                // with a null address if nothing has matched yet. For example, "CEBU" sets the
                // four fields and the two display strings, and the code below then centres the map
                // on that point.
                switch (locationString)
                {
                    case "ANTIPOLO":
                        latitude = 14.5399167;
                        longitude = 121.150875;
                        label = "ANTIPOLO";
                        address = "12 Sample Street, Antipolo City, Rizal, Philippines";
                        textlatitude = "14 34'23.70'‘N";
                        textlongitude = "121 9'3.15'‘E";
                        break;
                    case "MANILA":
                        latitude = 14.57172;
                        longitude = 121.049836000000030;
                        label = "MANILA";
                        address = "3/F Sample Tower, 1 Example Avenue, Mandaluyong, Metro Manila, Philippines";
                        textlatitude = "14 34'18.19'‘N";
                        textlongitude = "121 2'59.41'‘E";
                        break;
                    case "BAGUIO":
                        latitude = 16.4038641;
                        longitude = 120.58663630000001;
                        label = "BAGUIO";
                        address = "Sample Hills, Baguio City";
                        textlatitude = "16 24'16.55'‘N";
                        textlongitude = "120 35'6.90'‘E";
                        break;
                    case "NAGA":
                        latitude = 13.616944;
                        longitude = 123.1880560;
                        label = "NAGA";
                        address = "Brgy. Sample, Naga City";
                        textlatitude = "13 37'1.00'‘N";
                        textlongitude = "123 11'17.00'‘E";
                        break;
                    case "CEBU":
                        latitude = 10.3368310;
                        longitude = 123.8962890;
                        label = "CEBU";
                        address = "Sample Heights, Cebu City";
                        textlatitude = "10 20'12.59'‘N";
                        textlongitude = "123 53'46.64'‘E";
                        break;
                    case "ILOILO":
                        latitude = 10.6205560;
                        longitude = 122.5941670;
                        label = "ILOILO";
                        address = "Sample Road, Guimaras";
                        textlatitude = "10 37'14.00'‘N";
                        textlongitude = "122 35'39.00'‘E";
                        break;
                    case "DAVAO":

                        latitude = 7.0676670;
                        longitude = 125.5775560;
                        label = "DAVAO";
                        address = "Sample Hill, Davao City";
                        textlatitude = "7 4'3.6'‘N";
                        textlongitude = "125 34'39.2'‘E";
                        break;
                    case "ZAMBOANGA":
                        latitude = 5.9469440;
                        longitude = 123.5197220;
                        label = "ZAMBOANGA";
                        address = "Mt. Sample, Zamboanga City";
                        textlatitude = "need to verify";
                        textlongitude = "need to verify";
                        break;
                }


                // Centres the map on the chosen point with a one-mile radius.
                this.MyMap.MoveToRegion(MapSpan.FromCenterAndRadius(
            new Position(latitude, longitude), Distance.FromMiles(1.0)));

                var LoginWindow = new Pin
                {
                    Type = PinType.Place,
                    Position = new Position(latitude, longitude),
                    Label = label,
                    Address = address

                };
                this.selectedAddress.Text = address;
                this.selectedLatitude.Text = textlatitude;
                this.selectedLongitude.Text = textlongitude;
                // Clearing before adding keeps a single pin on the map and replaces any pin that
                // init placed.
                MyMap.Pins.Clear();
                MyMap.Pins.Add(LoginWindow);
                MyMap.MapType = MapType.Street;

            }
            catch (Exception)
            {

            }
            finally
            {
                // Runs even when an exception was swallowed, so the hotline and email controls
                // become visible after any tap.
                this.Hotline.IsVisible = true;
                this.Email.IsVisible = true;
            }
        }

        /// <summary>
        /// Shows the contact view after a one-second delay, then handles the location permission
        /// flow. Any exception in the permission calls is caught and dropped, which leaves the map
        /// without a selected location.
        /// </summary>
        public async void init()
        {
            await Task.Delay(1000);
            this.contactUsView.IsVisible = true;
            try
            {
                PermissionStatus permissionStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
                if (permissionStatus != PermissionStatus.Granted)
                {
                    // When the plugin reports that a rationale should be shown, the alert is
                    // awaited before the permission request is made.
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Location))
                    {
                        await DisplayAlert("Need location", "Gunna need that location", "OK");
                    }

                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Location });
                    // If the result lacks the Location key, the status from the earlier check is
                    // kept, and that status is not Granted.
                    if (results.ContainsKey(Permission.Location))
                        permissionStatus = results[Permission.Location];
                }

                if (permissionStatus == PermissionStatus.Granted)
                {
                    // Preselects the Manila entry with the same values its ChangeLocation case
                    // uses. It writes to the controls directly and adds the pin without clearing,
                    // so the public location properties stay at their defaults.
                    Device.BeginInvokeOnMainThread(delegate
                    {
                        this.btn_manila.BackgroundColor = Color.FromHex("#ff5652");
                        this.MyMap.MoveToRegion(MapSpan.FromCenterAndRadius(
                        new Position(14.57172, 121.049836000000030), Distance.FromMiles(1.0)));
                        var LoginWindow = new Pin
                        {
                            Type = PinType.Place,
                            Position = new Position(14.57172, 121.049836000000030),
                            Label = "MANILA",
                            Address = "3/F Sample Tower, 1 Example Avenue, Mandaluyong, Metro Manila, Philippines"

                        };
                        this.selectedAddress.Text = "3/F Sample Tower, 1 Example Avenue, Mandaluyong, Metro Manila, Philippines";
                        this.selectedLatitude.Text = "14 34'18.19'‘N";
                        this.selectedLongitude.Text = "121 2'59.41'‘E";
                        MyMap.Pins.Add(LoginWindow);
                        MyMap.MapType = MapType.Street;
                        this.Hotline.IsVisible = true;
                        this.Email.IsVisible = true;
                    });
                }
                else if (permissionStatus != PermissionStatus.Unknown)
                {
                    await DisplayAlert("Location Denied", "Can not continue, try again.", "OK");
                }
            }
            catch (Exception)
            {

            }
        }
        public void OpenSearchCommand(object sender, EventArgs args)
        {
            // Passes the current text of SearchValue to the new Search page. The push is not
            // awaited.
            Navigation.PushAsync(new Search(this.SearchValue.Text));
        }
        private void Login_Pressed(object sender, EventArgs e)
        {
            // Login passes 0 and signup passes 1 to the same LogInSignUp page.
            Navigation.PushAsync(new LogInSignUp(0));

        }
        private void Signup_Pressed(object sender, EventArgs e)
        {
            Navigation.PushAsync(new LogInSignUp(1));
        }
        /// <summary>
        /// Only the presence of the UserData preference key counts as logged in, and its stored
        /// value is not read. Logged-in users see the search box, while everyone else sees the
        /// login and signup grid.
        /// </summary>
        private bool CheckIfUserLoggedIn()
        {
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

    }
}
