/*
 * A one-way converter that shows a TimeSpan in its default ToString format, such as 01:30:00 for
 * ninety minutes, and shows any other value, null included, as an empty string.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace BelbeTia.Controls.WPF
{
    [ValueConversion(typeof(TimeSpan), typeof(string))]
    public class TimeSpanToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TimeSpan)
            {
                return ((TimeSpan)value).ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back is not supported, so bindings must not write back to the source.
            throw new NotSupportedException();
        }
    }
}
