// Stand-in for the KNX bus library (Knx.Bus.Common.KnxIp): the KNXnet/IP search, answered by the
// IP interfaces that installation.xml lists.
using System.Linq;
using Knx.Bus.Common;
using Knx.Falcon.Sdk;

namespace Knx.Bus.Common.KnxIp
{
    /// <summary>
    /// One KNXnet/IP device that answered the search, and the services it offers.
    /// </summary>
    public class DiscoveryResult
    {
        public string FriendlyName { get; internal set; }

        public string IpAddress { get; internal set; }

        public ushort IpPort { get; internal set; }

        public string MacAddress { get; internal set; }

        public IndividualAddress IndividualAddress { get; internal set; }

        public string MulticastAddress { get; internal set; }

        public bool SupportsTunneling { get; internal set; }

        public bool SupportsRouting { get; internal set; }
    }

    public static class DiscoveryClient
    {
        public static DiscoveryResult[] Discover()
        {
            return Installation.Elements("ipInterface").Select(ip => new DiscoveryResult
            {
                FriendlyName = (string)ip.Attribute("name"),
                IpAddress = (string)ip.Attribute("host"),
                IpPort = (ushort)(int)ip.Attribute("port"),
                MacAddress = (string)ip.Attribute("mac"),
                IndividualAddress = Installation.Address(ip),
                MulticastAddress = (string)ip.Attribute("multicast"),
                SupportsTunneling = (bool?)ip.Attribute("tunneling") == true,
                SupportsRouting = (bool?)ip.Attribute("routing") == true
            }).ToArray();
        }
    }
}
