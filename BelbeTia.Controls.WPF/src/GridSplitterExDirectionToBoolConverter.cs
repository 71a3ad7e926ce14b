/*
 * Converts a GridSplitterExDirection to a bool and back by running
 * BoolToGridSplitterExDirectionConverter the other way round: Convert calls its DoConvertBack and
 * ConvertBack calls its DoConvert, passing all arguments unchanged.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace BelbeTia.Controls.WPF
{
    [ValueConversion(typeof(GridSplitterExDirection), typeof(bool))]
    public class GridSplitterExDirectionToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return BoolToGridSplitterExDirectionConverter.DoConvertBack(value, targetType, parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return BoolToGridSplitterExDirectionConverter.DoConvert(value, targetType, parameter, culture);
        }
    }
}
