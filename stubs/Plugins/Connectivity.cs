// Stand-in for the Xam.Plugin.Connectivity package (not served here): CrossConnectivity.Current reads
// this machine's network interfaces; loopback counts, since the task server may run on this machine.
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace Plugin.Connectivity
{
    public enum ConnectionType { WiFi, Desktop, Other }

    public class CrossConnectivity
    {
        public static CrossConnectivity Current { get; } = new CrossConnectivity();

        public IEnumerable<ConnectionType> ConnectionTypes =>
            NetworkInterface.GetAllNetworkInterfaces()
                .Where(i => i.OperationalStatus == OperationalStatus.Up || i.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                .Select(i => i.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ? ConnectionType.WiFi
                    : i.NetworkInterfaceType == NetworkInterfaceType.Ethernet ? ConnectionType.Desktop : ConnectionType.Other)
                .ToList();

        public bool IsConnected => ConnectionTypes.Any();
    }
}
