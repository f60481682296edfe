using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Pelnolia.VPSystem.VPTypes.BaseTypes
{
    /// <summary>
    /// A list that holds its items only weakly, so it keeps none of them alive. An item that was
    /// collected reads as null until <see cref="PurgeList"/> removes its entry.
    /// </summary>
    /// <typeparam name="T">Type of the items.</typeparam>
    public class VPWeakList<T> : IList<T> where T : class
    {
        private readonly List<WeakReference<T>> _items = new List<WeakReference<T>>();

        public int Count => _items.Count;

        public bool IsReadOnly => false;

        public T this[int index]
        {
            get { return Target(_items[index]); }
            set { _items[index] = new WeakReference<T>(value); }
        }

        /// <summary>
        /// Removes the entries whose items were collected.
        /// </summary>
        public void PurgeList()
        {
            _items.RemoveAll(item => Target(item) == null);
        }

        public void Add(T item)
        {
            _items.Add(new WeakReference<T>(item));
        }

        public void Insert(int index, T item)
        {
            _items.Insert(index, new WeakReference<T>(item));
        }

        public int IndexOf(T item)
        {
            return _items.FindIndex(entry => Equals(Target(entry), item));
        }

        public bool Contains(T item)
        {
            return IndexOf(item) >= 0;
        }

        public bool Remove(T item)
        {
            int index = IndexOf(item);
            if (index < 0)
            {
                return false;
            }

            _items.RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index)
        {
            _items.RemoveAt(index);
        }

        public void Clear()
        {
            _items.Clear();
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            _items.Select(Target).ToList().CopyTo(array, arrayIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.Select(Target).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private static T Target(WeakReference<T> reference)
        {
            return reference.TryGetTarget(out T target) ? target : null;
        }
    }
}
