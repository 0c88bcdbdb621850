// Stand-in for the KNX bus library (Knx.Falcon.Sdk): a connection to one device of
// installation.xml, reading and writing its interface object properties and memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Knx.Bus.Common;

namespace Knx.Falcon.Sdk
{
    /// <summary>
    /// Answers reads from one device element of the shared installation and writes property values
    /// back into it in memory, so a later read sees the write. Element sizes come from the
    /// property's type attribute, not from the dataType argument.
    /// </summary>
    public class Device : IDisposable
    {
        private readonly XElement _device;

        internal Device(XElement device)
        {
            _device = device;
        }

        /// <summary>
        /// Reads 'elements' elements from the 1-based start index. The device answers in its own
        /// data type, whose element size the installation gives.
        /// </summary>
        public byte[] ReadProperty(byte objectId, byte propertyId, PropertyDataType dataType, ushort index, byte elements)
        {
            XElement property = Property(objectId, propertyId);
            int size = ElementSize(property);
            byte[] value = Installation.Value(property);
            int start = (index - 1) * size;
            if (index < 1 || start + elements * size > value.Length)
            {
                throw new InvalidOperationException($"Property {objectId}/{propertyId} has no elements {index} to {index + elements - 1}");
            }
            return value.Skip(start).Take(elements * size).ToArray();
        }

        /// <summary>
        /// Replaces the elements from the start index with the data; a write may add elements at
        /// the end. With verify the property is read back and compared.
        /// </summary>
        public void WriteProperty(byte objectId, byte propertyId, PropertyDataType dataType, ushort index, byte elements, byte[] data, bool verify)
        {
            XElement property = Property(objectId, propertyId);
            int size = ElementSize(property);
            byte[] value = Installation.Value(property);
            int start = (index - 1) * size;
            if (index < 1 || start > value.Length || data == null || data.Length != elements * size)
            {
                throw new InvalidOperationException($"Property {objectId}/{propertyId} refuses {elements} element(s) of {size} byte(s) at index {index}");
            }
            Installation.SetValue(property, value.Take(start).Concat(data).Concat(value.Skip(start + data.Length)).ToArray());
            if (verify && !ReadProperty(objectId, propertyId, dataType, index, elements).SequenceEqual(data))
            {
                throw new InvalidOperationException($"Property {objectId}/{propertyId} reads back other data than was written");
            }
        }

        public PropertyDescription ReadPropertyDescriptionById(byte objectIndex, byte propertyId)
        {
            return Describe(objectIndex, Property(objectIndex, propertyId));
        }

        public PropertyDescription ReadPropertyDescriptionByIndex(byte objectIndex, byte propertyIndex)
        {
            XElement property = Properties(objectIndex).ElementAtOrDefault(propertyIndex)
                ?? throw new InvalidOperationException($"Object {objectIndex} has no property at index {propertyIndex}");
            return Describe(objectIndex, property);
        }

        /// <summary>
        /// The object type is the object's property 1.
        /// </summary>
        public ushort? ReadObjectType(byte objectIndex)
        {
            byte[] type = Installation.Value(Property(objectIndex, 1));
            return (ushort)((type[0] << 8) | type[1]);
        }

        /// <summary>
        /// The command bytes are ignored here: the stub returns the property's stored value,
        /// whereas a real function property read sends the command to the device and returns the
        /// device's answer.
        /// </summary>
        public FunctionPropertyResult ReadFunctionProperty(byte objectIndex, byte propertyId, byte[] command)
        {
            return new FunctionPropertyResult(objectIndex, propertyId, Installation.Value(Property(objectIndex, propertyId)));
        }

        public byte[] ReadMemory(ushort address, int count)
        {
            return Memory("Normal", address, count);
        }

        public byte[] ReadUserMemory(ushort address, int count)
        {
            return Memory("User", address, count);
        }

        public byte[] ReadLineCouplerSlaveMemory(ushort address, int count)
        {
            return Memory("LineCouplerSlave", address, count);
        }

        public byte[] ReadRoutingTableMemory(ushort address, int count)
        {
            return Memory("RoutingTable", address, count);
        }

        public void Dispose()
        {
        }

        private List<XElement> Properties(byte objectIndex)
        {
            return _device.Elements("property").Where(property => (int)property.Attribute("object") == objectIndex).ToList();
        }

        private XElement Property(byte objectIndex, byte propertyId)
        {
            return Properties(objectIndex).FirstOrDefault(property => (int)property.Attribute("id") == propertyId)
                ?? throw new InvalidOperationException($"Device {Installation.Address(_device)} has no property {objectIndex}/{propertyId}");
        }

        private PropertyDescription Describe(byte objectIndex, XElement property)
        {
            return new PropertyDescription(objectIndex, Properties(objectIndex).IndexOf(property), (int)property.Attribute("id"),
                (string)property.Attribute("type"), Installation.Value(property).Length / ElementSize(property));
        }

        /// <summary>
        /// "PDT_GENERIC_05" holds elements of five bytes.
        /// </summary>
        private static int ElementSize(XElement property)
        {
            string type = (string)property.Attribute("type");
            return int.Parse(type.Substring(type.Length - 2), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The bytes of one memory area of the device that hold the whole range asked for.
        /// </summary>
        private byte[] Memory(string area, ushort address, int count)
        {
            foreach (XElement memory in _device.Elements("memory").Where(memory => (string)memory.Attribute("area") == area))
            {
                int start = int.Parse((string)memory.Attribute("address"), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
                byte[] value = Installation.Value(memory);
                if (address >= start && address + count <= start + value.Length)
                {
                    return value.Skip(address - start).Take(count).ToArray();
                }
            }
            throw new InvalidOperationException($"Device {Installation.Address(_device)} has no {area} memory at {address:X4} to {address + count - 1:X4}");
        }
    }
}
