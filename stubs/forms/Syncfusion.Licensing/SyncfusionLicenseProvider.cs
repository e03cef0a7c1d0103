// Stand-in for Syncfusion.Licensing's SyncfusionLicenseProvider: the app registers a key at start;
// this stand-in checks nothing and never validates a key.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string licenseKey)
        {
        }
    }
}
