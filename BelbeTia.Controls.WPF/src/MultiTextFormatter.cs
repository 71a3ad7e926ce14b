/*
 * Formats all multi-binding values with the composite format string given as the converter
 * parameter. It returns UnsetValue, so the binding falls back, when the format is missing, when
 * any value is null, unset or formats to an empty string, or when string.Format throws.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace BelbeTia.Controls.WPF
{
    public class MultiTextFormatter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string format = parameter as string;
            if (values == null || string.IsNullOrEmpty(format))
                return DependencyProperty.UnsetValue;

            try
            {
                // If any value is unset, return unset
                for(int i = 0; i < values.Length; ++i)
                {
                    // Null value check
                    if (values[i] == null || values[i] == DependencyProperty.UnsetValue)
                        return DependencyProperty.UnsetValue;

                    // Empty value check
                    if (string.IsNullOrEmpty(values[i].ToString()))
                        return DependencyProperty.UnsetValue;
                }

                // The array supplies the format arguments: "{0} ({1})" with values "Disk" and 3
                // gives "Disk (3)". A placeholder past the last value throws and ends in
                // UnsetValue.
                return string.Format(format, values);
            }
            catch { }

            return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
