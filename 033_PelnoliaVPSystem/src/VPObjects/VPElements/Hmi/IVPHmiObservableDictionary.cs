/*
 * A dictionary-like collection of key/value pair objects that raises collection and property
 * change notifications and is disposable. On top of ICollection it adds keyed add, lookup and
 * removal, an indexer and a ValueChanged event.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Pelnolia.VPSystem.VPObjects.VPElements.Hmi
{
    public interface IVPHmiObservableDictionary<TKey, TValue> : INotifyCollectionChanged, INotifyPropertyChanged, ICollection<VPHmiObservableKeyValuePair<TKey, TValue>>, IDisposable
    {
        void Add(TKey key, TValue value);

        bool ContainsKey(TKey key);

        bool Remove(TKey key);

        TValue this[TKey key] { get; set; }

        event EventHandler ValueChanged;
    }
}
