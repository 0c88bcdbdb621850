using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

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
            var bytes = value as byte[];
            if (bytes == null)
            {
                return "";
            }
            return string.Join(" ", bytes.Select(b => b.ToString("X2")));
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
