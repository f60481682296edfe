/*
 * Routed event argument whose Content is fixed at construction, with a Cancel flag that handlers
 * may set.
 */
using System.Windows;

namespace Pelnolia.Controls.Implementations
{
    public class VPGridCancellableEventArgs<T> : RoutedEventArgs
    {
        public bool Cancel { get; set; }
        public T Content { get; private set; }
        public VPGridCancellableEventArgs(T content)
        {
            Content = content;
        }
    }
}
