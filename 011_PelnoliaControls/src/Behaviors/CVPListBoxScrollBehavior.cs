/*
 * Attached ScrollToBottom and ScrollToTop flags make an ItemsControl scroll its first inner
 * ScrollViewer to one end when its items change. Setting a flag to true starts watching
 * ItemsSource through a DependencyPropertyDescriptor. Each later ItemsSource change adds a handler
 * to the Items collection, and that handler finds the ScrollViewer in the visual tree and scrolls.
 * A flag set after ItemsSource was last assigned hooks nothing until ItemsSource changes again.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Pelnolia.Controls.Behaviors
{
    public static class CVPListBoxScrollBehavior
    {
        public static bool GetScrollToBottom(DependencyObject obj)
        {
            return (bool) obj.GetValue(ScrollToBottomProperty);
        }

        public static void SetScrollToBottom(DependencyObject obj, bool value)
        {
            obj.SetValue(ScrollToBottomProperty, value);
        }

        public static readonly DependencyProperty ScrollToBottomProperty =
            DependencyProperty.RegisterAttached("ScrollToBottom", typeof(bool), typeof(CVPListBoxScrollBehavior),
                new UIPropertyMetadata(false, OnScrollToBottomPropertyChanged));

        /// <summary>
        /// Only ItemsControl targets are wired; setting the flag to false removes the ItemsSource
        /// listener that an earlier true added.
        /// </summary>
        private static void OnScrollToBottomPropertyChanged(DependencyObject dpo, DependencyPropertyChangedEventArgs e)
        {
            if (!(dpo is ItemsControl itemsControl))
            {
                return;
            }

            DependencyPropertyDescriptor dependencyPropertyDescriptor =
                DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(ItemsControl));

            if (dependencyPropertyDescriptor == null)
            {
                return;
            }

            if ((bool) e.NewValue)
            {
                dependencyPropertyDescriptor.AddValueChanged(itemsControl, ItemsSourceChanged);
            }
            else
            {
                dependencyPropertyDescriptor.RemoveValueChanged(itemsControl, ItemsSourceChanged);
            }
        }

        public static bool GetScrollToTop (DependencyObject obj)
        {
            return (bool) obj.GetValue(ScrollToTopProperty);
        }

        public static void SetScrollToTop(DependencyObject obj, bool value)
        {
            obj.SetValue(ScrollToTopProperty, value);
        }

        public static readonly DependencyProperty ScrollToTopProperty =
            DependencyProperty.RegisterAttached("ScrollToTop", typeof(bool), typeof(CVPListBoxScrollBehavior),
                new UIPropertyMetadata(false, OnScrollToTopPropertyChanged));

        private static void OnScrollToTopPropertyChanged(DependencyObject dpo, DependencyPropertyChangedEventArgs e)
        {
            if (!(dpo is ItemsControl itemsControl))
            {
                return;
            }

            DependencyPropertyDescriptor dependencyPropertyDescriptor =
                    DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(ItemsControl));

            if (dependencyPropertyDescriptor == null)
            {
                return;
            }

            if ((bool)e.NewValue)
            {
                dependencyPropertyDescriptor.AddValueChanged(itemsControl, ItemsSourceChanged);
            }
            else
            {
                dependencyPropertyDescriptor.RemoveValueChanged(itemsControl, ItemsSourceChanged);
            }
        }

        /// <summary>
        /// Runs on ItemsSource changes, not on item changes. It only hooks the Items collection, so
        /// the first scroll happens on the next change to the items.
        /// </summary>
        private static void ItemsSourceChanged(object sender, System.EventArgs e)
        {
            ItemsControl itemsControl = sender as ItemsControl;

            // The lambda captures itemsControl, so each handler serves one control, and the
            // ScrollViewer is looked up again on every change instead of being stored.
            NotifyCollectionChangedEventHandler notifyCollectionChangedEventHandler = (a, b) =>
                {
                    if (itemsControl == null)
                    {
                        return;
                    }
                    ScrollViewer scrollViewer = GetVisualChild<ScrollViewer>(itemsControl);
                    if (scrollViewer == null)
                    {
                        return;
                    }

                    // Both flags are read at the time of the change; if both are true, the view
                    // scrolls to the bottom and then to the top, ending at the top.
                    if ((bool)itemsControl.GetValue(ScrollToBottomProperty))
                    {
                        scrollViewer.ScrollToBottom();
                    }

                    if ((bool)itemsControl.GetValue(ScrollToTopProperty))
                    {
                        scrollViewer.ScrollToTop();
                    }
                };

            if (itemsControl != null)
            {
                (itemsControl.Items as INotifyCollectionChanged).CollectionChanged += notifyCollectionChangedEventHandler;
            }
        }

        /// <summary>
        /// Depth-first search: each child is tested, then its whole subtree, before the next
        /// sibling, so the first match in that order wins. Returns null when no such descendant
        /// exists, including when parent has no children.
        /// </summary>
        private static T GetVisualChild<T>(DependencyObject parent) where T : Visual
        {
            T child = default;

            int numChildren = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < numChildren; i++)
            {
                Visual v = (Visual) VisualTreeHelper.GetChild(parent, i);

                child = (v as T) ?? GetVisualChild<T>(v);

                if (child != null)
                {
                    break;
                }
            }

            return child;
        }
    }
}
