// Stand-in for Windows Phone 7 Microsoft.Phone.Net.NetworkInformation: lists this machine's real
// interfaces (System.Net.NetworkInformation), wireless as Wireless80211/WiFi, Up as Connected;
// a test may add a connected WiFi interface (SimulateWiFi).
using System.Collections;
using System.Collections.Generic;
using SysNet = System.Net.NetworkInformation;

namespace Microsoft.Phone.Net.NetworkInformation
{
    public enum NetworkInterfaceType { None, Ethernet, Wireless80211 }

    public enum NetworkInterfaceSubType { Unknown, WiFi }

    public enum ConnectState { Disconnected, Connected }

    public class NetworkInterfaceInfo
    {
        public NetworkInterfaceType InterfaceType { get; internal set; }
        public NetworkInterfaceSubType InterfaceSubtype { get; internal set; }
        public ConnectState InterfaceState { get; internal set; }
    }

    public class NetworkInterfaceList : IEnumerable<NetworkInterfaceInfo>
    {
        List<NetworkInterfaceInfo> list = new List<NetworkInterfaceInfo>();
        // A test may add a connected WiFi interface to the machine's own.
        public static bool SimulateWiFi;

        // Loopback is left out; any other wired interface counts as Ethernet.
        public NetworkInterfaceList()
        {
            foreach (SysNet.NetworkInterface n in SysNet.NetworkInterface.GetAllNetworkInterfaces())
            {
                if (n.NetworkInterfaceType == SysNet.NetworkInterfaceType.Loopback) continue;
                bool wireless = n.NetworkInterfaceType == SysNet.NetworkInterfaceType.Wireless80211;
                list.Add(new NetworkInterfaceInfo
                {
                    InterfaceType = wireless ? NetworkInterfaceType.Wireless80211 : NetworkInterfaceType.Ethernet,
                    InterfaceSubtype = wireless ? NetworkInterfaceSubType.WiFi : NetworkInterfaceSubType.Unknown,
                    InterfaceState = n.OperationalStatus == SysNet.OperationalStatus.Up ? ConnectState.Connected : ConnectState.Disconnected
                });
            }
            if (SimulateWiFi)
                list.Add(new NetworkInterfaceInfo { InterfaceType = NetworkInterfaceType.Wireless80211, InterfaceSubtype = NetworkInterfaceSubType.WiFi, InterfaceState = ConnectState.Connected });
        }

        public IEnumerator<NetworkInterfaceInfo> GetEnumerator() { return list.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
