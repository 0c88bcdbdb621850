// Stand-in for the KNX bus library (Knx.Bus.Common.GroupValues): the value a group telegram carries.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Knx.Bus.Common.GroupValues
{
    /// <summary>
    /// The raw bytes of a group value and its size in bits; values of up to six bits sit in the
    /// low bits of one byte.
    /// </summary>
    [TypeConverter(typeof(GroupValueConverter))]
    public class GroupValue
    {
        public GroupValue(byte[] value)
            : this(value, value.Length * 8)
        {
        }

        public GroupValue(byte[] value, int sizeInBit)
        {
            Value = value;
            SizeInBit = sizeInBit;
        }

        public byte[] Value { get; }

        public int SizeInBit { get; }

        /// <summary>
        /// A one-bit value as a bool, anything else of up to eight bytes as an unsigned number
        /// (most significant byte first), longer values as their bytes.
        /// </summary>
        public object TypedValue
        {
            get
            {
                if (SizeInBit == 1)
                {
                    return (Value[0] & 1) == 1;
                }
                if (Value.Length <= 8)
                {
                    return Value.Aggregate(0UL, (number, b) => (number << 8) | b);
                }
                return Value;
            }
        }

        public override string ToString()
        {
            return Value.AsHexString();
        }
    }

    /// <summary>
    /// Lets a bound text box turn hex pairs separated by spaces into a group value.
    /// </summary>
    public class GroupValueConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                byte[] bytes = ByteArrayExtensions.ParseHex(text);
                if (bytes.Length == 0)
                {
                    throw new FormatException("A group value needs at least one hex byte");
                }
                return new GroupValue(bytes);
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
