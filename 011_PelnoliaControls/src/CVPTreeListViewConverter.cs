/*
 * Turns a visual element into a left indent for tree-list rows by counting TreeViewItem ancestors,
 * the element itself included, and multiplying by 19. Only double targets are converted; other
 * requests throw, a null value returns null, and ConvertBack always throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Pelnolia.Controls
{
    public class CVPTreeListViewConverter : IValueConverter
    {
        public const double Indentation = 19d;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            if (targetType == typeof(double) && value is DependencyObject)
            {
                DependencyObject current = value as System.Windows.DependencyObject;
                // Starting at -1 means an element inside a top-level item gets 0; one inside a
                // second-level item passes two items, giving 19.
                int count = -1;

                while (current != null)
                {
                    if (current is TreeViewItem)
                    {
                        count++;
                    }

                    current = VisualTreeHelper.GetParent(current);
                }

                return CVPTreeListViewConverter.Indentation * count;
            }

            throw new NotSupportedException(String.Format("Cannot convert from <{0}> to <{1}> using <TreeListViewConverter>.", value.GetType(), targetType));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("This method is not supported.");
        }


    }
}
