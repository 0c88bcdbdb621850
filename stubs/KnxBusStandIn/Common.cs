// Stand-in for the KNX bus library (Knx.Bus.Common): the enums, event arguments and results that
// the program passes on or logs.
using System;
using System.Globalization;
using System.Linq;
using Knx.Bus.Common.GroupValues;

namespace Knx.Bus.Common
{
    public enum Priority
    {
        System,
        Normal,
        Urgent,
        Low
    }

    public enum ConnectionModes
    {
        Routing,
        DeviceManagement
    }

    /// <summary>
    /// Property data types: generic elements of one and of five bytes.
    /// </summary>
    public enum PropertyDataType
    {
        PDT_GENERIC_01,
        PDT_GENERIC_05
    }

    public enum BusConnectionStatus
    {
        Connected,
        Closed
    }

    /// <summary>
    /// A group telegram that reached the bus.
    /// </summary>
    public class GroupValueEventArgs : EventArgs
    {
        public GroupValueEventArgs(GroupAddress address, IndividualAddress individualAddress, Priority telegramPriority, GroupValue value)
        {
            Address = address;
            IndividualAddress = individualAddress;
            TelegramPriority = telegramPriority;
            Value = value;
        }

        public GroupAddress Address { get; }

        public IndividualAddress IndividualAddress { get; }

        public Priority TelegramPriority { get; }

        public GroupValue Value { get; }
    }

    /// <summary>
    /// The description of one interface object property, as a device answers it.
    /// </summary>
    public class PropertyDescription
    {
        private readonly string _text;

        internal PropertyDescription(int objectIndex, int propertyIndex, int propertyId, string dataType, int elements)
        {
            _text = $"ObjectIndex = {objectIndex} PropertyIndex = {propertyIndex} PropertyId = {propertyId} DataType = {dataType} Elements = {elements}";
        }

        public override string ToString()
        {
            return _text;
        }
    }

    /// <summary>
    /// A device's answer to a function property read.
    /// </summary>
    public class FunctionPropertyResult
    {
        private readonly string _text;

        internal FunctionPropertyResult(int objectIndex, int propertyId, byte[] data)
        {
            _text = $"ObjectIndex = {objectIndex} PropertyId = {propertyId} Data = {data.AsHexString()}";
        }

        public override string ToString()
        {
            return _text;
        }
    }

    /// <summary>
    /// Holds a key apart from the parameters that carry it; Decrypt hands out a copy that is
    /// cleared when disposed.
    /// </summary>
    public class EncryptedBuffer
    {
        private readonly byte[] _data;

        public EncryptedBuffer(byte[] data)
        {
            _data = data == null ? null : (byte[])data.Clone();
        }

        public DecryptedBuffer Decrypt()
        {
            return new DecryptedBuffer(_data == null ? null : (byte[])_data.Clone());
        }
    }

    public sealed class DecryptedBuffer : IDisposable
    {
        private readonly byte[] _data;

        internal DecryptedBuffer(byte[] data)
        {
            _data = data;
        }

        public static explicit operator byte[](DecryptedBuffer buffer)
        {
            return buffer._data;
        }

        public void Dispose()
        {
            if (_data != null)
            {
                Array.Clear(_data, 0, _data.Length);
            }
        }
    }

    /// <summary>
    /// One USB interface as the enumerator finds it.
    /// </summary>
    public struct KnxUsbDeviceInfo
    {
        public string Name { get; set; }

        public int DeviceIndex { get; set; }
    }

    public static class ByteArrayExtensions
    {
        /// <summary>
        /// The bytes as uppercase hex pairs separated by spaces, "01 A2 FF".
        /// </summary>
        public static string AsHexString(this byte[] data)
        {
            return data == null ? "" : string.Join(" ", data.Select(b => b.ToString("X2", CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Reads hex pairs separated by white space, the form AsHexString writes.
        /// </summary>
        internal static byte[] ParseHex(string text)
        {
            return (text ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
                .Select(token => byte.Parse(token, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture)).ToArray();
        }
    }
}
