// Stand-in for the KNX bus library (Knx.Bus.Common): the individual and group addresses, parsed
// and printed in their usual text forms.
using System;
using System.ComponentModel;
using System.Globalization;

namespace Knx.Bus.Common
{
    /// <summary>
    /// A device address "area.line.device": 0-15.0-15.0-255.
    /// </summary>
    [TypeConverter(typeof(IndividualAddressConverter))]
    public sealed class IndividualAddress : IEquatable<IndividualAddress>
    {
        private readonly int[] _parts;

        public IndividualAddress(string address)
        {
            _parts = AddressText.Parse(address, '.', 15, 15, 255);
        }

        public static implicit operator IndividualAddress(string address)
        {
            return address == null ? null : new IndividualAddress(address);
        }

        public static bool operator ==(IndividualAddress left, IndividualAddress right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(IndividualAddress left, IndividualAddress right)
        {
            return !Equals(left, right);
        }

        public bool Equals(IndividualAddress other)
        {
            return other is not null && AddressText.Same(_parts, other._parts);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as IndividualAddress);
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public override string ToString()
        {
            return string.Join(".", _parts);
        }
    }

    /// <summary>
    /// A group address "main/middle/sub": 0-31/0-7/0-255.
    /// </summary>
    [TypeConverter(typeof(GroupAddressConverter))]
    public sealed class GroupAddress : IEquatable<GroupAddress>
    {
        private readonly int[] _parts;

        public GroupAddress(string address)
        {
            _parts = AddressText.Parse(address, '/', 31, 7, 255);
        }

        public static implicit operator GroupAddress(string address)
        {
            return address == null ? null : new GroupAddress(address);
        }

        public static implicit operator string(GroupAddress address)
        {
            return address?.ToString();
        }

        public static bool operator ==(GroupAddress left, GroupAddress right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(GroupAddress left, GroupAddress right)
        {
            return !Equals(left, right);
        }

        public bool Equals(GroupAddress other)
        {
            return other is not null && AddressText.Same(_parts, other._parts);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as GroupAddress);
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public override string ToString()
        {
            return string.Join("/", _parts);
        }
    }

    /// <summary>
    /// Lets a bound text box turn its text into an individual address.
    /// </summary>
    public class IndividualAddressConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return value is string text ? new IndividualAddress(text.Trim()) : base.ConvertFrom(context, culture, value);
        }
    }

    /// <summary>
    /// Lets a bound text box turn its text into a group address.
    /// </summary>
    public class GroupAddressConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return value is string text ? new GroupAddress(text.Trim()) : base.ConvertFrom(context, culture, value);
        }
    }

    internal static class AddressText
    {
        /// <summary>
        /// Splits the text at the separator into exactly three decimal numbers, each within its
        /// maximum; anything else is a FormatException.
        /// </summary>
        internal static int[] Parse(string text, char separator, params int[] maximums)
        {
            string[] tokens = (text ?? "").Split(separator);
            if (tokens.Length != maximums.Length)
            {
                throw new FormatException($"'{text}' is not an address of the form x{separator}y{separator}z");
            }
            var parts = new int[tokens.Length];
            for (int i = 0; i < tokens.Length; i++)
            {
                if (!int.TryParse(tokens[i], NumberStyles.None, CultureInfo.InvariantCulture, out parts[i]) || parts[i] > maximums[i])
                {
                    throw new FormatException($"'{text}' is not a valid address: part {i + 1} must be 0 to {maximums[i]}");
                }
            }
            return parts;
        }

        internal static bool Same(int[] left, int[] right)
        {
            return left[0] == right[0] && left[1] == right[1] && left[2] == right[2];
        }
    }
}
