/*
 * WebView carrying a callback that decides trust for unknown certificates.
 */
using Xamarin.Forms;

namespace MileTro
{
    public class AuthenticatingWebView : WebView
    {
        public ShouldTrustCertificate ShouldTrustUnknownCertificate { get; set; }
    }
}
