using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Pelnolia.S7System.Interfaces;
using Pelnolia.VPSystem.VPManagement;

namespace Pelnolia.S7System.S7Variable
{
    /// <summary>
    ///     Class for a generic list of <see cref="VPS7VariableBase" /> or its derived types.
    /// </summary>
    /// <typeparam name="TVariable">
    ///     Type of the <see cref="VPS7VariableBase" /> based type to build type save collection for
    ///     <see cref="VPS7VariableBase" /> based types.
    /// </typeparam>
    public class VPS7VariableCollection<TVariable> :
            VPSynchronizedObservableCollection<TVariable>, IDisposable where TVariable : VPS7VariableBase
    {
        private bool _suspendedNotification;
        private bool _hasSuspendedChange;
        private bool _disposed;

        public VPS7VariableCollection()
        {
        }

        public VPS7VariableCollection(IEnumerable<IVPS7Variable> range)
        {
            AddRange(range);
        }

        /// <summary>
        ///     While true, collection changes raise no notice; resetting it raises one Reset when
        ///     something changed meanwhile.
        /// </summary>
        public bool SuspendedNotification
        {
            get { return _suspendedNotification; }
            set
            {
                _suspendedNotification = value;
                if (!value && _hasSuspendedChange)
                {
                    _hasSuspendedChange = false;
                    RaiseCollectionChanged(this);
                }
            }
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (_disposed)
            {
                return;
            }
            if (_suspendedNotification)
            {
                _hasSuspendedChange = true;
                return;
            }
            base.OnCollectionChanged(e);
        }

        /// <summary>
        ///     Empties the collection; afterwards it raises no more change notices.
        /// </summary>
        public void Dispose()
        {
            Clear();
            _disposed = true;
        }

        public bool AllowNew { get; set; }
        public bool AllowRemove { get; set; }
        public bool AllowEdit { get; set; }

        public void RaiseCollectionChanged(object sender)
        {
            // A Reset event makes bound views reload the whole list, whatever changed.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        ///     Adds an item to the collection if it is not already contained.
        /// </summary>
        /// <param name="value">The variable to be added.</param>
        public new void Add(TVariable value)
        {
            // Duplicates are skipped by Contains, so adding the same variable twice leaves one
            // entry.
            if (!Contains(value))
            {
                base.Add(value);
            }
        }

        /// <summary>
        ///     Searches for the specified object and returns the first occurrence within the entire collection.
        /// </summary>
        /// <param name="key">The <see cref="VPS7VariableBase" /> object to locate.</param>
        /// <returns>The first occurrence of the object.</returns>
        public IVPS7Variable Find(object key)
        {
            // Items are compared with Equals against the key, and the first match is returned. If
            // nothing matches, the result is null.
            var index = -1;
            for (var i = 0; i < Count; i++)
            {
                if (Equals(this[i], key))
                {
                    index = i;
                    break;
                }
            }

            return index < 0 ? default : this[index];
        }

        /// <summary>
        ///     Searches for the first object that match the conditions defined by the predicate.
        /// </summary>
        /// <param name="predicate">The predicate that defines the condition to search for.</param>
        /// <returns>The first occurrence of the object.</returns>
        public TVariable Find(Func<TVariable, bool> predicate)
        {
            // A null predicate returns null rather than throwing, and null items are skipped.
            return predicate == null ? default : this.Where(item => item != null).FirstOrDefault(predicate);
        }

        /// <summary>
        ///     Adds a range of objects to the end of collection.
        /// </summary>
        /// <param name="range">Objects to be added to the end of the collection.</param>
        /// <remarks>The value of the <see cref="ICollection.Count" /> property can be increased depending on the size of the input.</remarks>
        public VPS7VariableCollection<TVariable> AddRange(IEnumerable<IVPS7Variable> range)
        {
            if (range != null)
            {
                foreach (var rangeThing in range)
                {
                    // Every element is cast to TVariable. An element of another IVPS7Variable type
                    // throws InvalidCastException, which leaves the earlier elements already
                    // added.
                    Add((TVariable) rangeThing);
                }
            }

            return this;
        }

        /// <summary>
        ///     Inserts an item into the collection.
        /// </summary>
        /// <param name="index">The zero-based index at which the value should be inserted.</param>
        /// <param name="item">The object to insert.</param>
        public void InsertItem<TInsert>(int index, TInsert item) where TInsert : TVariable
        {
            Insert(index, item);
            // This reads IsEmptyVariable on every item from the insert position onward. The value
            // itself is not used here.
            for (var i = index; i < Count; i++)
            {
                var variable = this[i];
                if (variable != null)
                {
                    var empty = variable.IsEmptyVariable;
                }
            }
        }
    }
}
