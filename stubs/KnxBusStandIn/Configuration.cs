// Stand-in for the KNX bus library (Knx.Bus.Common.Configuration): what a bus connection is opened
// with, for each kind of interface.
using Knx.Bus.Common;

namespace Knx.Bus.Common.Configuration
{
    public enum ConnectorTypes
    {
        None,
        Usb,
        Router,
        Tunneling
    }

    public abstract class ConnectorParameters
    {
        public string Name { get; set; }

        public abstract ConnectorTypes Type { get; }

        public override string ToString()
        {
            return $"{Type} {Name}";
        }
    }

    /// <summary>
    /// A USB interface, by its index among the attached ones.
    /// </summary>
    public class UsbConnectorParameters : ConnectorParameters
    {
        public UsbConnectorParameters()
        {
            PreferredAddressToOpen = "15.15.255";
        }

        public UsbConnectorParameters(KnxUsbDeviceInfo deviceInfo)
            : this()
        {
            Name = deviceInfo.Name;
            DeviceIndex = deviceInfo.DeviceIndex;
        }

        public override ConnectorTypes Type => ConnectorTypes.Usb;

        public IndividualAddress PreferredAddressToOpen { get; set; }

        public int DeviceIndex { get; set; }
    }

    /// <summary>
    /// KNXnet/IP routing on a multicast group, secured when a backbone key is given.
    /// </summary>
    public class KnxIpSecureRoutingConnectorParameters : ConnectorParameters
    {
        public KnxIpSecureRoutingConnectorParameters(string multicastAddress, IndividualAddress individualAddress, EncryptedBuffer backboneKey)
        {
            MulticastAddress = multicastAddress;
            IndividualAddress = individualAddress;
            BackboneKey = backboneKey;
            IpPort = 3671;
        }

        public override ConnectorTypes Type => ConnectorTypes.Router;

        public string MulticastAddress { get; set; }

        public IndividualAddress IndividualAddress { get; set; }

        public EncryptedBuffer BackboneKey { get; set; }

        public ushort IpPort { get; set; }
    }

    /// <summary>
    /// A KNXnet/IP tunnelling connection to one interface.
    /// </summary>
    public class KnxIpTunnelingConnectorParameters : ConnectorParameters
    {
        public KnxIpTunnelingConnectorParameters(string hostAddress, ushort ipPort, bool useNat)
        {
            HostAddress = hostAddress;
            IpPort = ipPort;
            UseNat = useNat;
        }

        public override ConnectorTypes Type => ConnectorTypes.Tunneling;

        public string HostAddress { get; set; }

        /// <summary>
        /// The host as given: the stand-in resolves no names.
        /// </summary>
        public string IpAddress => HostAddress;

        public ushort IpPort { get; set; }

        public bool UseNat { get; set; }
    }
}
