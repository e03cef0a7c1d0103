// Stand-in for the Connectivity plugin (assembly Plugin.Connectivity): IsConnected asks this machine's network
// interfaces (one that is up and not loopback), unless the setting MILETRO_NETWORK (none|local|internet) says;
// ConnectivityChanged follows the machine's network changes and the setting (re-read twice a second), raised for
// each handler on the thread it was added from (the app's main thread).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }

    /// <summary>
    /// Only IsConnected and ConnectivityChanged are declared here, while the plugin's interface
    /// also offers connection types, bandwidths, reachability checks and a connection-type event.
    /// </summary>
    public interface IConnectivity
    {
        bool IsConnected { get; }
        event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        static readonly Lazy<IConnectivity> current = new Lazy<IConnectivity>(() => new MachineConnectivity());

        public static IConnectivity Current => current.Value;

        class MachineConnectivity : IConnectivity
        {
            readonly List<(EventHandler<ConnectivityChangedEventArgs> handler, SynchronizationContext on)> handlers =
                new List<(EventHandler<ConnectivityChangedEventArgs>, SynchronizationContext)>();
            readonly object gate = new object();
            readonly Timer poll;
            bool last;

            public MachineConnectivity()
            {
                last = IsConnected;
                NetworkChange.NetworkAddressChanged += (s, e) => Check();
                NetworkChange.NetworkAvailabilityChanged += (s, e) => Check();
                poll = new Timer(_ => Check(), null, 500, 500);
            }

            /// <summary>
            /// Here the MILETRO_NETWORK setting overrides the answer, and any interface that is up
            /// and not loopback counts as connected, while the plugin reads no such setting and
            /// reports the device's own connectivity state.
            /// </summary>
            public bool IsConnected => Environment.GetEnvironmentVariable("MILETRO_NETWORK")?.ToLowerInvariant() switch
            {
                "none" or "local" => false,
                "internet" => true,
                _ => NetworkInterface.GetAllNetworkInterfaces().Any(n =>
                    n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback),
            };

            public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
            {
                add { lock (gate) handlers.Add((value, SynchronizationContext.Current)); }
                remove { lock (gate) handlers.Remove(handlers.FirstOrDefault(h => h.handler == value)); }
            }

            void Check()
            {
                bool now = IsConnected;
                (EventHandler<ConnectivityChangedEventArgs> handler, SynchronizationContext on)[] raise;
                lock (gate)
                {
                    if (now == last)
                        return;
                    last = now;
                    raise = handlers.ToArray();
                }
                var args = new ConnectivityChangedEventArgs { IsConnected = now };
                foreach (var (handler, on) in raise)
                    if (on != null) on.Post(_ => handler(this, args), null);
                    else handler(this, args);
            }
        }
    }
}
