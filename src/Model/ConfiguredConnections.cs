/*
 * Stores the connection manager's connections as one XML file under the user's roaming application
 * data folder and reads them back as DemoParameter entries. GetConfiguredConnections builds one
 * entry per "connection" element through ReadParameter. SetConfiguredConnections writes the whole
 * list through WriteParameter and replaces the file. GetSpecifiedConnection reads the file again
 * on every call. WriteParameter and ReadParameter must stay in step, so that each attribute
 * written for a connector type is read back under the same name.
 */
namespace FalconDemo.Model
{
    using System;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using Knx.Bus.Common;
    using Knx.Bus.Common.Configuration;

    /// <summary>
    /// The stored connection list: one XML file in the user's application data folder, each
    /// entry with its type, display name, MAC address and the fields of its type.
    /// </summary>
    public static class ConfiguredConnections
    {
        /// <summary>
        /// Recomputed on each access, for example %AppData%\FalconDemo\Connections.xml; loading and
        /// saving both depend on this one path.
        /// </summary>
        private static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                                       "FalconDemo", "Connections.xml");

        /// <summary>
        /// A new list read from the file; empty when nothing is stored yet.
        /// </summary>
        public static ObservableCollection<DemoParameter> GetConfiguredConnections()
        {
            var connections = new ObservableCollection<DemoParameter>();
            // A missing file gives an empty collection, while a malformed file makes XElement.Load
            // throw.
            if (File.Exists(FilePath))
            {
                foreach (XElement entry in XElement.Load(FilePath).Elements("connection"))
                {
                    // Casting a missing attribute to string gives null, so an entry without
                    // displayName or macAddress loads with null there.
                    connections.Add(new DemoParameter(ReadParameter(entry), (string)entry.Attribute("displayName"))
                    {
                        MacAddress = (string)entry.Attribute("macAddress")
                    });
                }
            }
            return connections;
        }

        /// <summary>
        /// Replaces the stored list with the given one.
        /// </summary>
        public static void SetConfiguredConnections(ObservableCollection<DemoParameter> connections)
        {
            var root = new XElement("connections");
            foreach (DemoParameter connection in connections)
            {
                var entry = new XElement("connection");
                // The type is written as its enum name, for example "Usb", which ReadParameter
                // turns back into the enum with Enum.Parse; SetAttributeValue with a null value
                // leaves the attribute out, so a null MAC address reads back as null.
                entry.SetAttributeValue("type", connection.Type);
                entry.SetAttributeValue("displayName", connection.DisplayName);
                entry.SetAttributeValue("macAddress", connection.MacAddress);
                entry.SetAttributeValue("name", connection.Name);
                WriteParameter(entry, connection.Parameter);
                root.Add(entry);
            }
            // Creates the FalconDemo folder on the first save and does nothing if it already
            // exists; Save then overwrites any earlier file completely.
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            root.Save(FilePath);
        }

        /// <summary>
        /// The stored entry with that display name, or null.
        /// </summary>
        public static DemoParameter GetSpecifiedConnection(string name)
        {
            // Uses case-sensitive ordinal comparison, and when two entries share a display name
            // the first stored one is returned.
            return GetConfiguredConnections().FirstOrDefault(connection => connection.DisplayName == name);
        }

        private static void WriteParameter(XElement entry, ConnectorParameters parameter)
        {
            switch (parameter)
            {
                case UsbConnectorParameters usb:
                    entry.SetAttributeValue("preferredAddress", usb.PreferredAddressToOpen);
                    entry.SetAttributeValue("deviceIndex", usb.DeviceIndex);
                    break;
                case KnxIpSecureRoutingConnectorParameters routing:
                    entry.SetAttributeValue("multicastAddress", routing.MulticastAddress);
                    entry.SetAttributeValue("port", routing.IpPort);
                    entry.SetAttributeValue("individualAddress", routing.IndividualAddress);
                    if (routing.BackboneKey != null)
                    {
                        // The key is decrypted only while it is written, stored as hex text, and
                        // wrapped in an EncryptedBuffer again by ReadParameter; a null decrypted
                        // key is written as an empty byte array.
                        using (var key = routing.BackboneKey.Decrypt())
                        {
                            entry.SetAttributeValue("backboneKey", Convert.ToHexString((byte[])key ?? new byte[0]));
                        }
                    }
                    break;
                case KnxIpTunnelingConnectorParameters tunneling:
                    entry.SetAttributeValue("host", tunneling.HostAddress);
                    entry.SetAttributeValue("port", tunneling.IpPort);
                    entry.SetAttributeValue("useNat", tunneling.UseNat);
                    break;
            }
        }

        private static ConnectorParameters ReadParameter(XElement entry)
        {
            ConnectorParameters parameter;
            // Enum.Parse throws when the type attribute is missing or names no ConnectorTypes
            // member; any type other than Usb and Router is read as tunnelling.
            switch (Enum.Parse<ConnectorTypes>((string)entry.Attribute("type")))
            {
                case ConnectorTypes.Usb:
                    parameter = new UsbConnectorParameters
                    {
                        PreferredAddressToOpen = (string)entry.Attribute("preferredAddress"),
                        DeviceIndex = (int)entry.Attribute("deviceIndex")
                    };
                    break;
                case ConnectorTypes.Router:
                    // A missing backboneKey attribute gives a null key, so routing entries saved
                    // without a key load without one.
                    string key = (string)entry.Attribute("backboneKey");
                    parameter = new KnxIpSecureRoutingConnectorParameters((string)entry.Attribute("multicastAddress"),
                        (string)entry.Attribute("individualAddress"), key == null ? null : new EncryptedBuffer(Convert.FromHexString(key)))
                    {
                        // Ports are stored as int attributes; in C#'s default unchecked context
                        // the ushort cast wraps an out-of-range value, so 70000 would become 4464.
                        IpPort = (ushort)(int)entry.Attribute("port")
                    };
                    break;
                default:
                    parameter = new KnxIpTunnelingConnectorParameters((string)entry.Attribute("host"), (ushort)(int)entry.Attribute("port"),
                                                                      (bool)entry.Attribute("useNat"));
                    break;
            }
            // The name is set after construction for all three connector types because none of
            // their constructors here take it.
            parameter.Name = (string)entry.Attribute("name");
            return parameter;
        }
    }
}
