using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Pelnolia.VPSystem.VPTypes.Extension
{
    /// <summary>
    /// Operations on sequences and collections that the framework offers only for lists.
    /// </summary>
    public static class VPCollectionExtension
    {
        /// <summary>
        /// Copies the sequence into a new observable collection.
        /// </summary>
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source)
        {
            return new ObservableCollection<T>(source);
        }

        /// <summary>
        /// Runs the action for each item of the sequence, in order.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in source)
            {
                action(item);
            }
        }

        /// <summary>
        /// Adds the items to the collection, in order.
        /// </summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                collection.Add(item);
            }
        }
    }
}
