using System.Windows;
using System.Windows.Media;

namespace Pelnolia.Controls.Implementations
{
    /// <summary>
    /// Searches of the visual tree.
    /// </summary>
    public static class VPWpfHelpers
    {
        /// <summary>
        /// The first descendant of type T, depth first in the visual tree, such as a Button in the
        /// template of a control; null when there is none.
        /// </summary>
        public static T GetChildOfType<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
                return null;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T result = child as T ?? GetChildOfType<T>(child);
                if (result != null)
                    return result;
            }

            return null;
        }
    }
}
