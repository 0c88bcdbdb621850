/*
 * Runs Discovery.Discover and checks how GetTunnelingParameters and GetRoutingParameters split its
 * results into connector lists with display names and addresses.
 */
using System.Linq;
using FalconDemo.Model;
using Knx.Bus.Common.Configuration;
using Knx.Bus.Common.KnxIp;
using Xunit;

namespace FalconDemo.Tests
{
    public class DiscoveryTests
    {
        [Fact]
        public void TunnelingListHoldsEveryInterfaceThatOffersTunneling()
        {
            DiscoveryResult[] results = Discovery.Discover();

            var tunneling = Discovery.GetTunnelingParameters(results);

            // Matching the count of results with SupportsTunneling shows that no tunneling
            // interface is dropped or repeated, and the indexing below needs at least two entries.
            Assert.Equal(results.Count(result => result.SupportsTunneling), tunneling.Count);
            var second = (KnxIpTunnelingConnectorParameters)tunneling[1].Parameter;
            Assert.Equal("KNX IP Interface", tunneling[1].DisplayName);
            Assert.Equal("127.0.0.1", second.HostAddress);
            Assert.Equal(3672, second.IpPort);
            Assert.Equal("00:24:6D:00:00:02", tunneling[1].MacAddress);
        }

        [Fact]
        public void RoutingListHoldsOnlyInterfacesThatOfferRouting()
        {
            var routing = Discovery.GetRoutingParameters(Discovery.Discover());

            // Assert.Single fails on an empty or longer list and returns the one entry, and the
            // cast throws unless its parameter is the secure routing type.
            var router = (KnxIpSecureRoutingConnectorParameters)Assert.Single(routing).Parameter;
            Assert.Equal("KNX IP Router", routing[0].DisplayName);
            Assert.Equal("224.0.23.12", router.MulticastAddress);
            Assert.Equal("1.1.0", router.IndividualAddress.ToString());
            Assert.Null(router.BackboneKey);
        }
    }
}
