// Stands in for Xamarin.Essentials.Connectivity: asks this machine's network interfaces (an interface that is
// up, not loopback, with an address means Internet; only loopback means Local). The setting MILETRO_NETWORK
// (none|local|internet), when set, overrides what the interfaces say.
using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace Xamarin.Essentials
{
    public enum NetworkAccess { None = 1, Local = 2, Internet = 4 }

    public static partial class Connectivity
    {
        public static NetworkAccess NetworkAccess => Read();

        static NetworkAccess Read()
        {
            switch (Environment.GetEnvironmentVariable("MILETRO_NETWORK")?.ToLowerInvariant())
            {
                case "none": return NetworkAccess.None;
                case "local": return NetworkAccess.Local;
                case "internet": return NetworkAccess.Internet;
            }
            var up = NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up).ToList();
            var outside = up.Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.GetIPProperties().UnicastAddresses.Count > 0).ToList();
            return outside.Count > 0 ? NetworkAccess.Internet : up.Count > 0 ? NetworkAccess.Local : NetworkAccess.None;
        }
    }
}
