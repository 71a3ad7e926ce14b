/*
 * Gives the same mapping as GridSplitterExDirectionToBoolConverter with the bool negated. Convert
 * flips a bool result of DoConvertBack, and ConvertBack flips the direction from DoConvert between
 * None and the parameter's direction.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

namespace BelbeTia.Controls.WPF
{
    [ValueConversion(typeof(GridSplitterExDirection), typeof(bool))]
    public class GridSplitterExDirectionToBoolInvertedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object result = BoolToGridSplitterExDirectionConverter.DoConvertBack(value, targetType, parameter, culture);
            // A result that is not a bool passes through unchanged.
            if(result is bool)
            {
                result = !((bool)result);
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object direction = BoolToGridSplitterExDirectionConverter.DoConvert(value, targetType, parameter, culture);

            if(direction is GridSplitterExDirection)
            {
                GridSplitterExDirection parameterDirection;
                // The parameter names the side to toggle. If it is missing, unknown or None, the
                // binding gets UnsetValue and the source is left as it is.
                if(!GridSplitterEx.TryGetDirection(parameter, out parameterDirection) || parameterDirection == GridSplitterExDirection.None)
                {
                    return DependencyProperty.UnsetValue;
                }
                // Example: with the parameter "Next", None becomes Next and any other direction
                // becomes None.
                if((GridSplitterExDirection)direction == GridSplitterExDirection.None)
                {
                    direction = parameterDirection;
                }
                else
                {
                    direction = GridSplitterExDirection.None;
                }
            }
            return direction;
        }
    }
}
