namespace FalconDemo.Model
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using Knx.Bus.Common.Configuration;
    using Knx.Bus.Common.KnxIp;

    /// <summary>
    /// Searches the network for KNXnet/IP devices and turns the answers into the tunnelling and
    /// routing entries that the connection manager offers.
    /// </summary>
    public static class Discovery
    {
        public static DiscoveryResult[] Discover()
        {
            return DiscoveryClient.Discover();
        }

        /// <summary>
        /// One entry per device that offers tunnelling, at its host and port.
        /// </summary>
        public static ObservableCollection<DemoParameter> GetTunnelingParameters(DiscoveryResult[] discoveryResults)
        {
            var parameters = new ObservableCollection<DemoParameter>();
            foreach (DiscoveryResult result in discoveryResults.Where(result => result.SupportsTunneling))
            {
                var tunneling = new KnxIpTunnelingConnectorParameters(result.IpAddress, result.IpPort, false) { Name = result.FriendlyName };
                parameters.Add(new DemoParameter(tunneling, result.FriendlyName) { MacAddress = result.MacAddress });
            }
            return parameters;
        }

        /// <summary>
        /// One entry per device that offers routing, on its multicast address.
        /// </summary>
        public static ObservableCollection<DemoParameter> GetRoutingParameters(DiscoveryResult[] discoveryResults)
        {
            var parameters = new ObservableCollection<DemoParameter>();
            foreach (DiscoveryResult result in discoveryResults.Where(result => result.SupportsRouting))
            {
                var routing = new KnxIpSecureRoutingConnectorParameters(result.MulticastAddress, result.IndividualAddress, null) { Name = result.FriendlyName };
                parameters.Add(new DemoParameter(routing, result.FriendlyName));
            }
            return parameters;
        }
    }
}
