/*
 * Combines a multi-binding's bool values with a logical OR and maps the result to a Visibility.
 * Any non-bool value returns UnsetValue, so the binding uses its fallback. The converter parameter
 * picks the hidden state and whether the result is inverted.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace BelbeTia.Controls.WPF
{
    public class BoolsOrToVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // With an empty values array the result stays false, so the output is the false
            // visibility, or Visible if the parameter inverts it.
            bool result = false;
            foreach (object o in values)
            {
                if (o is bool)
                {
                    result |= (bool)o;
                }
                else
                {
                    return DependencyProperty.UnsetValue;
                }
            }

            // Collapse or Hidden param
            Visibility falseResult = Visibility.Collapsed;
            if(parameter != null)
            {
                string param = parameter.ToString().ToLower();
                // Any parameter containing "hide" selects Hidden and inverts only when longer than
                // four characters: "Hide" keeps the OR result and "HideX" flips it. Any other
                // non-null parameter keeps Collapsed and always inverts.
                if(param.Contains("hide"))
                {
                    falseResult = Visibility.Hidden;
                    if(param.Length > 4)
                        result = !result;
                }
                else
                {
                    result = !result;
                }
            }
            return result ? Visibility.Visible : falseResult;
        }


        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
