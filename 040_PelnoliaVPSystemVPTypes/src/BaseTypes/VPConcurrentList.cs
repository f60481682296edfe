using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Pelnolia.VPSystem.VPTypes.BaseTypes
{
    /// <summary>
    /// A list that may be changed and read from several threads. Enumeration runs over a snapshot,
    /// so the list may change while it is enumerated.
    /// </summary>
    /// <typeparam name="T">Type of the items.</typeparam>
    public class VPConcurrentList<T> : IEnumerable<T>
    {
        private readonly List<T> _items = new List<T>();

        public int Count
        {
            get { lock (_items) return _items.Count; }
        }

        public T this[int index]
        {
            get { lock (_items) return _items[index]; }
        }

        public void Add(T item)
        {
            lock (_items) _items.Add(item);
        }

        public void AddRange(IEnumerable<T> items)
        {
            lock (_items) _items.AddRange(items);
        }

        /// <summary>
        /// Adds the item unless the list already holds an equal one.
        /// </summary>
        /// <returns>True, if the item was added.</returns>
        public bool AddIfNotExists(T item)
        {
            lock (_items)
            {
                if (_items.Contains(item))
                {
                    return false;
                }

                _items.Add(item);
                return true;
            }
        }

        /// <summary>
        /// Removes the first equal item.
        /// </summary>
        /// <returns>True, if an item was removed.</returns>
        public bool TryRemove(T item)
        {
            lock (_items) return _items.Remove(item);
        }

        public void Clear()
        {
            lock (_items) _items.Clear();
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
