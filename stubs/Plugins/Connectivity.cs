// Stand-in for Xam.Plugin.Connectivity, which no registry serves here: only what the app calls.
// IsConnected is true while a network interface is up; loopback counts, as the app's servers run
// on this machine.
using System.Linq;
using System.Net.NetworkInformation;

namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }
}

namespace Plugin.Connectivity
{
    public class ConnectivityImplementation : Abstractions.IConnectivity
    {
        public bool IsConnected =>
            NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up
                || (n.NetworkInterfaceType == NetworkInterfaceType.Loopback && n.OperationalStatus != OperationalStatus.Down));
    }

    public static class CrossConnectivity
    {
        public static Abstractions.IConnectivity Current { get; } = new ConnectivityImplementation();
    }
}
