using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Pelnolia.VPSystem.VPTypes.BaseTypes
{
    /// <summary>
    /// An unordered collection that may be changed and read from several threads. Enumeration runs
    /// over a snapshot.
    /// </summary>
    /// <typeparam name="T">Type of the items.</typeparam>
    public class VPConcurrentCollection<T> : IEnumerable<T>
    {
        private readonly List<T> _items;

        public VPConcurrentCollection()
        {
            _items = new List<T>();
        }

        public VPConcurrentCollection(IEnumerable<T> items)
        {
            _items = new List<T>(items);
        }

        /// <summary>
        /// Removes the first equal item.
        /// </summary>
        /// <returns>True, if an item was removed.</returns>
        public bool Remove(T item)
        {
            lock (_items) return _items.Remove(item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            lock (_items) return _items.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
