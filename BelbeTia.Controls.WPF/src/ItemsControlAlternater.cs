/*
 * Shades every second item container of an ItemsControl with an attached brush and clears the
 * background of the others. Setting the attached property goes through the change callback. The
 * callback walks the generated containers from GetItems and applies or clears the brush by item
 * index. If the control is not loaded yet, it also subscribes once to Loaded to repeat the pass.
 * In a ListBox, the brush goes onto Borders inside each item's panel; elsewhere it goes onto a
 * Border's Background or the element's Background property.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BelbeTia.Controls.WPF
{
    public class ItemsControlAlternater
    {
        /// <summary>
        /// Attached brush whose metadata callback reshades the control every time the value
        /// changes.
        /// </summary>
        public static readonly DependencyProperty AlternateItemBrushProperty = DependencyProperty.RegisterAttached(
            "_AlternateItemBrush",
            typeof(Brush),
            typeof(ItemsControlAlternater),
            new FrameworkPropertyMetadata(OnChildPropertyChanged));

        /// <summary>
        /// Shades the items at once, then stores the value, which fires the change callback and
        /// shades them again.
        /// </summary>
        public static void SetAlternateItemBrush(DependencyObject element, Brush value)
        {
            ItemsControl control = element as ItemsControl;
            SetAlternateItemBrush(control, value);
            element.SetValue(AlternateItemBrushProperty, value);
        }

        public static Brush GetAlternateItemBrush(DependencyObject element)
        {
            return (Brush)element.GetValue(AlternateItemBrushProperty);
        }

        private static void SetAlternateItemBrush(ItemsControl control, Brush alternateBrush)
        {
            // Update all the items that are currently in the control
            IEnumerator<KeyValuePair<int, DependencyObject>> items = GetItems(control);
            while (items.MoveNext())
            {
                // A plain ItemsControl shows each item in a ContentPresenter; a list's own item
                // containers, such as a ListBoxItem, are shaded themselves.
                ContentPresenter presenter = items.Current.Value as ContentPresenter;
                // For a ContentPresenter, the first visual child is the element that gets shaded.
                FrameworkElement element = presenter == null ? items.Current.Value as FrameworkElement
                    : VisualTreeHelper.GetChild(presenter, 0) as FrameworkElement;
                if (element == null) continue;

                // Odd indexes (1, 3, 5) get the brush; even ones have any local Background cleared
                // so styles or inherited values apply again.
                if (((items.Current.Key % 2) == 1))
                    SetAlternateBrush(element, alternateBrush);
                else
                    element.ClearValue(Control.BackgroundProperty);
            }
        }

        private static void OnChildPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ItemsControl control = obj as ItemsControl;
            if (control == null)
                return;

            SetAlternateItemBrush(control, args.NewValue as Brush);

            // Before load, containers may not have been generated yet, so a Loaded handler repeats
            // the pass.
            if (control.IsLoaded)
                return;

            control.Loaded += new RoutedEventHandler(OnItemsLoaded);
        }

        static void OnItemsLoaded(object sender, RoutedEventArgs e)
        {
            ItemsControl element = (ItemsControl)sender;
            // Detaches itself first so each subscription shades the items only once.
            element.Loaded -= OnItemsLoaded;

            SetAlternateItemBrush(element, GetAlternateItemBrush(element));
        }

        static void SetAlternateBrush(FrameworkElement element, Brush alternateBrush)
        {
            ListBoxItem item = element as ListBoxItem;
            // Expects a Panel as the first child of the item's first visual child, and is null
            // when that is not so.
            Panel panel = item == null ? null : VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(item, 0), 0) as Panel;
            ItemsControl parent = item == null ? null : ItemsControl.ItemsControlFromItemContainer(item);
            
            // In a ListBox, every Border in that panel is painted and other children are handled
            // recursively; otherwise the element itself is painted.
            if (parent is ListBox && panel != null) 
                foreach (object obj in panel.Children)
                {
                    if (obj is Border)
                        (obj as Border).Background = alternateBrush;
                    else
                        SetAlternateBrush((obj as FrameworkElement), alternateBrush);
                }
            else if (element is Border)
                (element as Border).Background = alternateBrush;
            else
                element.SetValue(Control.BackgroundProperty, alternateBrush);
        }

        // Return an enumerator that maps index->item.
        static IEnumerator<KeyValuePair<int, DependencyObject>> GetItems(ItemsControl control)
        {
            // Counts every item, including those without a container, so that parity follows item
            // position.
            int index = 0;
            IEnumerator items;
            // An empty ComboBox without an ItemsSource uses its Items, and other empty controls
            // use ItemsSource if set; with items present, Items is used.
            if (control is ComboBox && !control.HasItems && (control as ComboBox).ItemsSource==null)
                items = ((IEnumerable)(control as ComboBox).Items).GetEnumerator();
            
            else if (!control.HasItems)
                if (control.ItemsSource!=null)
                    items = control.ItemsSource.GetEnumerator();
                else
                    items = ((IEnumerable)control.Items).GetEnumerator();
            else
                items = ((IEnumerable)control.Items).GetEnumerator();
            while (items.MoveNext())
            {
                // The container generated for the item, or the item itself when it is its own
                // container. Items with no container yet just advance the index.
                DependencyObject container = control.ItemContainerGenerator.ContainerFromIndex(index);
                // ContainerFromIndex returns null for an item with no generated container, so that
                // item yields nothing.
                if (container != null)
                {
                    yield return new KeyValuePair<int, DependencyObject>(index, container);
                }
                index++;
            }
        }
    }
}
