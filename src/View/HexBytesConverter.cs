using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Knx.Bus.Common;

namespace FalconDemo.View
{
    /// <summary>
    /// Shows bytes as hex pairs separated by spaces ("01 A2 FF") and reads that form back; empty
    /// text gives null.
    /// </summary>
    public class HexBytesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as byte[]).AsHexString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            return text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => byte.Parse(s, NumberStyles.AllowHexSpecifier)).ToArray();
        }
    }
}
