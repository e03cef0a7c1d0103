/*
 * Shows one content item in a web view built only from the constructor's arguments, with no
 * network call. After setting a short slide animation and building the XAML, the constructor joins
 * a style header, an image block sized by device idiom, and then the title, publisher, date, a
 * link to Src and the description. It ends the document with an empty bar fixed to the bottom.
 */
using FormsControls.Base;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.Menus
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdateContentPage : ContentPage, IAnimationPage
    {
        /// <summary>
        /// These properties are never assigned by the constructor; its same-named parameters are
        /// read instead.
        /// </summary>
        public string Image { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Publisher { get; set; }
        public string Date { get; set; }
        public string Src { get; set; }
        public IPageAnimation PageAnimation
        {
            get;
        }

        public void OnAnimationStarted(bool isPopAnimation) { }

        public void OnAnimationFinished(bool isPopAnimation) { }
        public UpdateContentPage(string Image, string Title, string Description, string Date, string Src, string Publisher)
        {
            this.PageAnimation = new SlidePageAnimation
            {
                Duration = AnimationDuration.Short,
                Subtype = AnimationSubtype.Default
            };
            InitializeComponent();
            browser.HorizontalOptions = LayoutOptions.FillAndExpand;
            browser.VerticalOptions = LayoutOptions.FillAndExpand;
            browser.BackgroundColor = Color.FromHex("#212121");
            // Encoding keeps a quote in the image address from closing the src attribute.
            string image = WebUtility.HtmlEncode(Image);
            // Phone layout: the image spans the full width.
            string src = "<div style=\"margin: 50px 30px 0;\"><img src=\"" + image + "\" width =\"100%\" height=\"Auto\" align=\"middle\"></img></div>";
            // Tablet layout: a centered image fixed at 350 by 220.
            string src2 = "<div style=\"margin: 50px 30px 0;\"><center><img src=\"" + image + "\" width =\"350\" height=\"220\" align=\"middle\"></img></center></div>";
            // Phones use 15px and every other idiom uses 20px, for both the body and the
            // paragraphs below.
            string fontSize = Device.Idiom == TargetIdiom.Phone ? "15px" : "20px";
            string Html ="<meta name='viewport' content='width=device-width, shrink-to-fit=YES, user-scalable=no'>" + "<html><style type=\"text/css\">@font-face {font-family: CenturyGothic;src: url('CenturyGothic.ttf')}body {font-family: CenturyGothic;font-size: "+ fontSize+";text-align: justify;color: white;background-color: #212121;line-height:1.5;}</style><body>";

            // Idioms other than Phone and Tablet get no image block at all.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                Html = Html + src;
            }
            else if (Device.Idiom == TargetIdiom.Tablet)
            {
                Html = Html + src2;
            }

            // Title, Publisher, Date and Src are HTML-encoded, but Description goes in as-is, so
            // any markup in it renders.
            string source = WebUtility.HtmlEncode(Src);
            // The last div is pinned to the bottom of the viewport with a background colour but no
            // content.
            Html = Html + "<p style=\"color:#ff7300;font-size:" + fontSize + ";\">" + WebUtility.HtmlEncode(Title) + "</p>" + "<p style=\"color:#707070;font-size:" + fontSize + ";\">" + WebUtility.HtmlEncode(Publisher) + "</p>" + "<p style=\"color:#707070;font-size:" + fontSize + ";\">" + WebUtility.HtmlEncode(Date) + "</p>" + "<p style=\"color:#707070;font-size:" + fontSize + ";\">" + "<a href=\"" + source + "\" >" + source + "</a>" + "</p>" + "<p style=\"color:#ffffff; font-size:" + fontSize + ";\">" + Description + "</p>" + "<div style=\"background-color:#34373E;font-size:16px;width:100%;text-align:center;display:inline-block;bottom:0;position:fixed;\">" + "</div>" + "</body>" + "</html>";

            browser.Source = new HtmlWebViewSource
            {
                Html = Html
            };
        }
    }
}
