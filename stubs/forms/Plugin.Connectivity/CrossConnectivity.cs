// Stand-in for the Connectivity plugin (assembly Plugin.Connectivity): IsConnected asks this machine's network
// interfaces (one that is up and not loopback); ConnectivityChanged follows the machine's network changes.
using System;
using System.Linq;
using System.Net.NetworkInformation;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }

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
            bool last;

            public MachineConnectivity()
            {
                last = IsConnected;
                NetworkChange.NetworkAddressChanged += (s, e) => Check();
                NetworkChange.NetworkAvailabilityChanged += (s, e) => Check();
            }

            public bool IsConnected => NetworkInterface.GetAllNetworkInterfaces().Any(n =>
                n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);

            public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

            void Check()
            {
                bool now = IsConnected;
                if (now == last)
                    return;
                last = now;
                ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = now });
            }
        }
    }
}
