// Stands in for Xamarin.Essentials.Connectivity: asks this machine's network interfaces (an interface that is
// up, not loopback, with an address means Internet; only loopback means Local). The setting MILETRO_NETWORK
// (none|local|internet), when set, overrides what the interfaces say. ConnectivityChanged is raised on the main
// thread when the answer changes (address changes, plus a check every 2 seconds while someone listens).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;

namespace Xamarin.Essentials
{
    public enum NetworkAccess { Unknown = 0, None = 1, Local = 2, ConstrainedInternet = 3, Internet = 4 }

    public enum ConnectionProfile { Unknown = 0, Bluetooth = 1, Cellular = 2, Ethernet = 3, WiFi = 4 }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access, IEnumerable<ConnectionProfile> profiles) { NetworkAccess = access; ConnectionProfiles = profiles; }
        public NetworkAccess NetworkAccess { get; }
        public IEnumerable<ConnectionProfile> ConnectionProfiles { get; }
    }

    public static partial class Connectivity
    {
        static readonly object gate = new object();
        static EventHandler<ConnectivityChangedEventArgs> changed;
        static Timer poll;
        static string last;

        public static NetworkAccess NetworkAccess => Read().Access;

        public static IEnumerable<ConnectionProfile> ConnectionProfiles => Read().Profiles;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add
            {
                lock (gate)
                {
                    if (changed == null)
                    {
                        last = Describe(Read());
                        NetworkChange.NetworkAddressChanged += OnSystemChange;
                        NetworkChange.NetworkAvailabilityChanged += OnSystemChange;
                        poll = new Timer(_ => Check(), null, 2000, 2000);
                    }
                    changed += value;
                }
            }
            remove
            {
                lock (gate)
                {
                    changed -= value;
                    if (changed == null)
                    {
                        NetworkChange.NetworkAddressChanged -= OnSystemChange;
                        NetworkChange.NetworkAvailabilityChanged -= OnSystemChange;
                        poll?.Dispose();
                        poll = null;
                    }
                }
            }
        }

        static void OnSystemChange(object sender, EventArgs e) => Check();

        static void Check()
        {
            var now = Read();
            EventHandler<ConnectivityChangedEventArgs> handlers;
            lock (gate)
            {
                var text = Describe(now);
                if (text == last || changed == null)
                    return;
                last = text;
                handlers = changed;
            }
            var args = new ConnectivityChangedEventArgs(now.Access, now.Profiles);
            try { Xamarin.Forms.Device.BeginInvokeOnMainThread(() => handlers(null, args)); }
            catch (InvalidOperationException) { handlers(null, args); }
        }

        static string Describe((NetworkAccess Access, ConnectionProfile[] Profiles) s) => s.Access + ":" + string.Join(",", s.Profiles);

        static (NetworkAccess Access, ConnectionProfile[] Profiles) Read()
        {
            switch (Environment.GetEnvironmentVariable("MILETRO_NETWORK")?.ToLowerInvariant())
            {
                case "none": return (NetworkAccess.None, new ConnectionProfile[0]);
                case "local": return (NetworkAccess.Local, new[] { ConnectionProfile.Unknown });
                case "internet": return (NetworkAccess.Internet, new[] { ConnectionProfile.Ethernet });
            }
            var up = NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up).ToList();
            var outside = up.Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.GetIPProperties().UnicastAddresses.Count > 0).ToList();
            var profiles = outside.Select(n => n.NetworkInterfaceType switch
            {
                NetworkInterfaceType.Wireless80211 => ConnectionProfile.WiFi,
                NetworkInterfaceType.Ethernet or NetworkInterfaceType.GigabitEthernet or NetworkInterfaceType.FastEthernetT or NetworkInterfaceType.FastEthernetFx => ConnectionProfile.Ethernet,
                NetworkInterfaceType.Ppp or NetworkInterfaceType.Wwanpp or NetworkInterfaceType.Wwanpp2 => ConnectionProfile.Cellular,
                _ => ConnectionProfile.Unknown,
            }).Distinct().ToArray();
            var access = outside.Count > 0 ? NetworkAccess.Internet : up.Count > 0 ? NetworkAccess.Local : NetworkAccess.None;
            return (access, profiles);
        }
    }
}
