using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace BelbeTia.Controls.WPF
{
    /// <summary>
    /// Converts a bool to a GridSplitterExDirection: true gives the direction named by the
    /// converter parameter ("Previous" or "Next"), false gives None. Back, a direction gives true
    /// when it is the one named by the parameter. A value of the wrong type, or a parameter that
    /// names no side, gives UnsetValue.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(GridSplitterExDirection))]
    public class BoolToGridSplitterExDirectionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DoConvert(value, targetType, parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DoConvertBack(value, targetType, parameter, culture);
        }

        public static object DoConvert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            GridSplitterExDirection parameterDirection;
            if(!(value is bool) || !GridSplitterEx.TryGetDirection(parameter, out parameterDirection) || parameterDirection == GridSplitterExDirection.None)
            {
                return DependencyProperty.UnsetValue;
            }
            return (bool)value ? parameterDirection : GridSplitterExDirection.None;
        }

        public static object DoConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            GridSplitterExDirection parameterDirection;
            if(!(value is GridSplitterExDirection) || !GridSplitterEx.TryGetDirection(parameter, out parameterDirection) || parameterDirection == GridSplitterExDirection.None)
            {
                return DependencyProperty.UnsetValue;
            }
            return (GridSplitterExDirection)value == parameterDirection;
        }
    }
}
