/*
 * Adds colours, styles, platform font names and control templates to the application's resources
 * in code. Font names are picked per platform and then reused by the label, button and entry
 * styles, whose triggers switch to the bold font when FontAttributes is Bold. Template entries
 * wrap factory methods from other parts of App. Some entries read others, such as
 * NavigationPrimary and BottomTabstemplate at add time and BoldFont when a template is built, so
 * the order of the adds matters.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace MileTro
{
    public partial class App : Application
    {
        // Adds the code-built resources to the ones App.xaml loads (XamlG writes InitializeComponent).
        private void InitializeCodeResources()
        {
            // Every entry goes into the dictionary Resources already holds. ResourceDictionary.Add
            // throws if a key is already present, so no key added here may also come from
            // App.xaml.
            var resources = Resources;
            Resources = resources;

            // Added before the NavigationPage style because that style's setter reads it back
            // through the indexer.
            resources.Add("NavigationPrimary", Color.FromHex("#102541"));

            var navigationPageStyle = new Style(typeof(NavigationPage));
            navigationPageStyle.Setters.Add(new Setter { Property = NavigationPage.BarBackgroundColorProperty, Value = resources["NavigationPrimary"] });
            navigationPageStyle.Setters.Add(new Setter { Property = NavigationPage.BarTextColorProperty, Value = Color.White });
            // Added without a key, this style is implicit and applies to every NavigationPage.
            // CustomFont below has a key, so only elements that ask for it get it.
            resources.Add(navigationPageStyle);

            var customFontStyle = new Style(typeof(Label));
            customFontStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "Times New Roman" });
            resources.Add("CustomFont", customFontStyle);

            // The cast to string picks the value for the running platform, so only a plain string
            // is stored: the font file and family on Android, the font name on iOS.
            resources.Add("BerlinSans", (string)CreatePlatformFont("brlnsr.ttf#Berlin Sans FB Regular", "BerlinSansFB-Reg"));
            resources.Add("BerlinSansBold", (string)CreatePlatformFont("brlnsb.ttf#Berlin Sans FB Regular", "BerlinSansFB-Bold"));

            // Kept in a variable because the bold trigger of each of the three styles below reuses
            // it.
            var boldFont = CreatePlatformFont("OpenSans-Bold.ttf#Open Sans", "OpenSans-Bold");
            resources.Add("BoldFont", (string)boldFont);

            var normalFont = CreatePlatformFont("OpenSans-Regular.ttf#Open Sans", "OpenSans-Regular");
            resources.Add("NormalFont", (string)normalFont);

            // Example: a Label with this style and FontAttributes Bold matches the trigger, so its
            // FontFamily is the bold font; without Bold it keeps the normal font from the setter.
            // BaseResourceKey makes it derive from whatever TitleStyle resolves to.
            var labelStyle = new Style(typeof(Label)) { BaseResourceKey = "TitleStyle" };
            var boldLabelTrigger = new Trigger(typeof(Label)) { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold };
            boldLabelTrigger.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = (string)boldFont });
            labelStyle.Triggers.Add(boldLabelTrigger);
            labelStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = (string)normalFont });
            resources.Add("CenturyGothic", labelStyle);

            var buttonStyle = new Style(typeof(Button)) { BaseResourceKey = "ButtonStyle" };
            var boldButtonTrigger = new Trigger(typeof(Button)) { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold };
            boldButtonTrigger.Setters.Add(new Setter { Property = Button.FontFamilyProperty, Value = (string)boldFont });
            buttonStyle.Triggers.Add(boldButtonTrigger);
            buttonStyle.Setters.Add(new Setter { Property = Button.FontFamilyProperty, Value = (string)normalFont });
            resources.Add("CenturyGothicButton", buttonStyle);

            var entryStyle = new Style(typeof(Entry)) { BaseResourceKey = "EntryStyle" };
            var boldEntryTrigger = new Trigger(typeof(Entry)) { Property = Entry.FontAttributesProperty, Value = FontAttributes.Bold };
            boldEntryTrigger.Setters.Add(new Setter { Property = Entry.FontFamilyProperty, Value = (string)boldFont });
            entryStyle.Triggers.Add(boldEntryTrigger);
            entryStyle.Setters.Add(new Setter { Property = Entry.FontFamilyProperty, Value = (string)normalFont });
            resources.Add("CenturyGothicEntry", entryStyle);

            // A ControlTemplate made from a factory builds a new tree each time it is applied.
            // Entries made by calling a method directly store the single result of that one call.
            resources.Add("CustomNavigationBar", new ControlTemplate(CreateNavigationBarTemplate));
            resources.Add("CustomModalNavTitle", CreateApplicationBasePageTemplate());
            resources.Add("CustomModalNavigationBar", CreateApplicationBaseModalPageTemplate());
            resources.Add("CustomHomeNavBar", new ControlTemplate(CreatePageTemplate));
            resources.Add("TabletNavBar", new ControlTemplate(LoadNaviBarTemplate));
            // Setting root gives the template code access to App's handlers and resources.
            resources.Add("TabletLiveNavBar", new ControlTemplate(new NaviBarTemplate { root = this }.LoadLiveDataTemplate));
            // Read through the indexer, so BottomTabstemplate must already be in the dictionary;
            // the same object is then stored under both keys.
            resources.Add("TabletVODNavBar", resources["BottomTabstemplate"]);
            resources.Add("TabletTrailerNavBar", new ControlTemplate(new NaviBarTemplate { root = this }.LoadDataTemplate));
            resources.Add("SubscriptionModalModel", CreateApplicationBasePageTemplate());

            SetValue(NavigationPage.HasNavigationBarProperty, false);
        }

        /// <summary>
        /// The platform strings are compared with Device.RuntimePlatform, which uses the values
        /// Android and iOS.
        /// </summary>
        private static OnPlatform<string> CreatePlatformFont(string androidFont, string iosFont)
        {
            var font = new OnPlatform<string>();
            font.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = androidFont });
            font.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = iosFont });
            return font;
        }
    }

}
