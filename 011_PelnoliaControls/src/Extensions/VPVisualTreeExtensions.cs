using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Pelnolia.Controls.Extensions
{
    public static class VPVisualTreeExtensions
    {
        /// <summary>
        /// Yields every descendant of type T depth-first, each parent before its children.
        /// Framework and content elements are walked through their logical children, so the
        /// template-generated children of a FrameworkElement are not visited.
        /// </summary>
        public static IEnumerable<T> FindChildren<T>(this DependencyObject source) where T : DependencyObject
        {
            if (source != null)
            {
                var childs = GetChildObjects(source);
                foreach (DependencyObject child in childs)
                {
                    //analyze if children match the requested type
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    //recurse tree
                    foreach (T descendant in FindChildren<T>(child))
                    {
                        yield return descendant;
                    }
                }
            }
        }

        /// <summary>
        /// Walks the visual tree upward and returns the nearest ancestor of type T. The start
        /// element is never returned, and the result is null at the root.
        /// </summary>
        public static T FindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            //get parent item
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            //we've reached the end of the tree
            if (parentObject == null)
            {
                return null;
            }

            //check if the parent matches the type we're looking for
            T parent = parentObject as T;
            if (parent != null)
            {
                return parent;
            }
            else
            {
                return FindParent<T>(parentObject);
            }
        }

        /// <summary>
        /// Checks the element itself first, ignoring case. It climbs the logical parent and returns
        /// null once that parent is not a FrameworkElement.
        /// </summary>
        /// <summary>
        /// The element itself when it is a T, else its nearest ancestor that is one. Unlike
        /// FindParent, it starts at the element and also climbs from content elements such as a
        /// Run inside a TextBlock, through their logical parent.
        /// </summary>
        public static T FindAncestor<T>(this DependencyObject element) where T : DependencyObject
        {
            while (element != null && !(element is T))
            {
                element = element is Visual || element is System.Windows.Media.Media3D.Visual3D
                    ? VisualTreeHelper.GetParent(element)
                    : LogicalTreeHelper.GetParent(element);
            }
            return (T)element;
        }

        public static FrameworkElement FindParentByName(this FrameworkElement child, string name)
        {
            if (child == null)
            {
                return null;
            }

            if (string.Equals(child.Name, name, StringComparison.InvariantCultureIgnoreCase))
            {
                return child;
            }

            return (child.Parent as FrameworkElement).FindParentByName(name);
        }

        /// <summary>
        /// Search the elements childs for element with defined name.
        /// </summary>
        public static FrameworkElement FindNamedChild(this FrameworkElement rootElement, string childName)
        {
            // Depth-first search of the visual children that returns the first name match. Unlike
            // FindParentByName, the name comparison is case-sensitive.
            int childrensCount = VisualTreeHelper.GetChildrenCount(rootElement);

            for (int i = 0; i < childrensCount; i++)
            {
                FrameworkElement workingElement = VisualTreeHelper.GetChild(rootElement, i) as FrameworkElement;
                if (workingElement != null && workingElement.Name == childName)
                {
                    return workingElement;
                }
                FrameworkElement element = workingElement != null ? workingElement.FindNamedChild(childName) : null;
                if (element != null)
                {
                    return element;
                }
            }
            return null;
        }

        public static IEnumerable<DependencyObject> GetChildObjects(this DependencyObject parent)
        {
            if (parent == null) yield break;

            // LogicalTreeHelper can return items that are not dependency objects, such as plain
            // strings. These are skipped. Other objects fall back to their visual children.
            if (parent is ContentElement || parent is FrameworkElement)
            {
                foreach (object obj in LogicalTreeHelper.GetChildren(parent))
                {
                    if (obj is DependencyObject)
                    {
                        yield return (DependencyObject)obj;
                    }
                }
            }
            else
            {
                int count = VisualTreeHelper.GetChildrenCount(parent);
                for (int i = 0; i < count; i++)
                {
                    yield return VisualTreeHelper.GetChild(parent, i);
                }
            }
        }
    }
}
