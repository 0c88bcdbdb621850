// Stand-in for the KNX interfaces and devices behind the bus library: installation.xml, beside
// this assembly, lists the USB and KNXnet/IP interfaces, the devices with their properties and
// memory, and the group values. All buses of a process share it, and writes change it in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Knx.Bus.Common;

namespace Knx.Falcon.Sdk
{
    internal static class Installation
    {
        internal static readonly object Sync = new object();

        /// <summary>
        /// The buses that are connected now; a group write reaches each of them.
        /// </summary>
        internal static readonly List<Bus> ConnectedBuses = new List<Bus>();

        private static XElement _root;

        internal static IEnumerable<XElement> Elements(string name)
        {
            lock (Sync)
            {
                if (_root == null)
                {
                    string folder = Path.GetDirectoryName(typeof(Installation).Assembly.Location);
                    _root = XElement.Load(Path.Combine(folder, "installation.xml"));
                }
                return _root.Elements(name).ToList();
            }
        }

        internal static void Add(XElement element)
        {
            lock (Sync)
            {
                _root.Add(element);
            }
        }

        /// <summary>
        /// The device at that address; one the installation lacks does not answer.
        /// </summary>
        internal static XElement Device(IndividualAddress address)
        {
            return Elements("device").FirstOrDefault(device => Address(device) == address)
                ?? throw new TimeoutException($"Device {address} does not answer");
        }

        internal static IndividualAddress Address(XElement element)
        {
            return new IndividualAddress((string)element.Attribute("address"));
        }

        internal static byte[] Value(XElement element)
        {
            return ByteArrayExtensions.ParseHex((string)element.Attribute("value"));
        }

        internal static void SetValue(XElement element, byte[] value)
        {
            lock (Sync)
            {
                element.SetAttributeValue("value", value.AsHexString());
            }
        }
    }
}
