/*
 * Converts a ListBoxItem into a background Color chosen from its index in the owning list and that
 * list's AlternationCount. Odd rows take the Color of the AlternateItemBrush resource. Even rows
 * get nothing when the count is 2; otherwise they get one of two fixed colours by index modulo 4.
 * A null result leaves the background unset, and conversion back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace BelbeTia.Controls.WPF
{
    [ValueConversion(typeof(ListBoxItem), typeof(Color))]
    public class ListItemBackgroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // The cast throws for any value that is not a ListBoxItem.
            var item = (ListBoxItem)value;
            ItemsControl ic = ItemsControl.ItemsControlFromItemContainer(item);
            var index = ic.ItemContainerGenerator.IndexFromContainer(item);

            // AlternationCount 0 means no shading at all; returning null leaves the default.
            if (ic.AlternationCount == 0)
            {
                return null;
            }
            else if ((index % 2) == 1)
            {
                // The theme resource is used only when it resolves to a SolidColorBrush, since
                // only its Color is returned.
                if ((item.TryFindResource("AlternateItemBrush") as SolidColorBrush) != null)
                    return ((SolidColorBrush)item.FindResource("AlternateItemBrush")).Color;
                else
                    return null;
            }
            else if (ic.AlternationCount == 2)
            {
                return null;
            }
            else if ((index % 4) == 0)
            {
                // With AlternationCount 4, indexes 0 and 4 land here, while indexes 2 and 6 fall
                // through to the next branch.
                return (Color)ColorConverter.ConvertFromString("#F0F0F0");
            }
            else
            {
                return (Color)ColorConverter.ConvertFromString("#D8D8D8");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
