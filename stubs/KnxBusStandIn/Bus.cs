// Stand-in for the KNX bus library (Knx.Falcon.Sdk): a bus connection through one of the
// interfaces that installation.xml lists, answered from that file.
using System;
using System.Linq;
using System.Xml.Linq;
using Knx.Bus.Common;
using Knx.Bus.Common.Configuration;
using Knx.Bus.Common.GroupValues;

namespace Knx.Falcon.Sdk
{
    public class Bus : IDisposable
    {
        private readonly ConnectorParameters _parameters;
        private XElement _interface;
        private bool _disposed;

        public Bus(ConnectorParameters parameters)
        {
            _parameters = parameters;
            Network = new Network(this);
        }

        public event Action<GroupValueEventArgs> GroupValueReceived;

        public event Action<BusConnectionStatus> StateChanged;

        public Network Network { get; }

        public ConnectorParameters OpenParameters => _parameters;

        /// <summary>
        /// A routing connection sends with the address its parameters give; USB and tunnelling
        /// send with the interface's own.
        /// </summary>
        public IndividualAddress LocalIndividualAddress
        {
            get
            {
                EnsureConnected();
                var routing = _parameters as KnxIpSecureRoutingConnectorParameters;
                return routing != null ? routing.IndividualAddress : Installation.Address(_interface);
            }
        }

        /// <summary>
        /// Connects to the interface that the parameters name: a USB interface by its index, a
        /// tunnelling interface by host and port, a router by multicast address and port.
        /// </summary>
        public void Connect()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(nameof(Bus), "The bus is closed");
            }
            XElement found = null;
            switch (_parameters)
            {
                case UsbConnectorParameters usb:
                    found = Installation.Elements("usbInterface").ElementAtOrDefault(usb.DeviceIndex);
                    break;
                case KnxIpTunnelingConnectorParameters tunneling:
                    found = Installation.Elements("ipInterface").FirstOrDefault(ip => (bool?)ip.Attribute("tunneling") == true
                        && (string)ip.Attribute("host") == tunneling.HostAddress && (int)ip.Attribute("port") == tunneling.IpPort);
                    break;
                case KnxIpSecureRoutingConnectorParameters routing:
                    found = Installation.Elements("ipInterface").FirstOrDefault(ip => (bool?)ip.Attribute("routing") == true
                        && (string)ip.Attribute("multicast") == routing.MulticastAddress && (int)ip.Attribute("port") == routing.IpPort);
                    break;
            }
            _interface = found ?? throw new TimeoutException($"No interface answers for the connection '{_parameters}'");
            lock (Installation.Sync)
            {
                Installation.ConnectedBuses.Add(this);
            }
            StateChanged?.Invoke(BusConnectionStatus.Connected);
        }

        public void Disconnect()
        {
            if (_interface != null)
            {
                _interface = null;
                lock (Installation.Sync)
                {
                    Installation.ConnectedBuses.Remove(this);
                }
                StateChanged?.Invoke(BusConnectionStatus.Closed);
            }
        }

        public void Dispose()
        {
            Disconnect();
            _disposed = true;
        }

        /// <summary>
        /// The interface's entry, as "name=value" pairs.
        /// </summary>
        public string GetLocalConfiguration()
        {
            EnsureConnected();
            return string.Join(" ", _interface.Attributes().Select(attribute => $"{attribute.Name}={attribute.Value}"));
        }

        public BusConnectionStatus CheckCommunication()
        {
            return _interface != null ? BusConnectionStatus.Connected : BusConnectionStatus.Closed;
        }

        public GroupValue ReadValue(GroupAddress address, Priority priority)
        {
            EnsureConnected();
            XElement entry = FindGroupValue(address) ?? throw new TimeoutException($"Group address {address} does not answer");
            return new GroupValue(Installation.Value(entry), (int)entry.Attribute("bits"));
        }

        /// <summary>
        /// Stores the value and hands the telegram to every connected bus, this one included.
        /// </summary>
        public void WriteValue(GroupAddress address, GroupValue value, Priority priority)
        {
            EnsureConnected();
            ArgumentNullException.ThrowIfNull(value);
            lock (Installation.Sync)
            {
                // A known group value keeps its size in bits; a new one takes the written size.
                XElement entry = FindGroupValue(address);
                if (entry == null)
                {
                    entry = new XElement("groupValue", new XAttribute("address", address.ToString()), new XAttribute("bits", value.SizeInBit));
                    Installation.Add(entry);
                }
                Installation.SetValue(entry, value.Value);
            }

            var telegram = new GroupValueEventArgs(address, LocalIndividualAddress, priority, value);
            Bus[] receivers;
            lock (Installation.Sync)
            {
                receivers = Installation.ConnectedBuses.ToArray();
            }
            foreach (Bus receiver in receivers)
            {
                receiver.GroupValueReceived?.Invoke(telegram);
            }
        }

        public Device OpenDevice(IndividualAddress address, ConnectionModes connectionMode)
        {
            EnsureConnected();
            return new Device(Installation.Device(address));
        }

        internal void EnsureConnected()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(nameof(Bus), "The bus is closed");
            }
            if (_interface == null)
            {
                throw new InvalidOperationException("The bus is not connected");
            }
        }

        private static XElement FindGroupValue(GroupAddress address)
        {
            return Installation.Elements("groupValue").FirstOrDefault(entry => new GroupAddress((string)entry.Attribute("address")) == address);
        }
    }

    /// <summary>
    /// Questions about the devices on the bus.
    /// </summary>
    public class Network
    {
        private readonly Bus _bus;

        internal Network(Bus bus)
        {
            _bus = bus;
        }

        public bool IsIndividualAddressFree(IndividualAddress address)
        {
            return !PingIndividualAddress(address, true);
        }

        /// <summary>
        /// True when a device at that address answers.
        /// </summary>
        public bool PingIndividualAddress(IndividualAddress address, bool disconnect)
        {
            _bus.EnsureConnected();
            return Installation.Elements("device").Any(device => Installation.Address(device) == address);
        }
    }

    public static class UsbDeviceEnumerator
    {
        /// <summary>
        /// The USB interfaces of the installation that pass the filter (all when it is null).
        /// </summary>
        public static UsbConnectorParameters[] GetAvailableInterfaces(Func<KnxUsbDeviceInfo, bool> filter)
        {
            return Installation.Elements("usbInterface")
                .Select((entry, index) => new { entry, info = new KnxUsbDeviceInfo { Name = (string)entry.Attribute("name"), DeviceIndex = index } })
                .Where(usb => filter == null || filter(usb.info))
                .Select(usb => new UsbConnectorParameters(usb.info) { PreferredAddressToOpen = Installation.Address(usb.entry) })
                .ToArray();
        }
    }
}
