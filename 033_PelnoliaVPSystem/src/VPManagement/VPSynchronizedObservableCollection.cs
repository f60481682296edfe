namespace Pelnolia.VPSystem.VPManagement
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// Observable collection whose changes are serialized by a lock, so that several threads can
    /// add and remove items.
    /// </summary>
    public class VPSynchronizedObservableCollection<T> : ObservableCollection<T>
    {
        private readonly object _syncRoot = new object();

        protected override void InsertItem(int index, T item)
        {
            lock (_syncRoot) base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            lock (_syncRoot) base.RemoveItem(index);
        }

        protected override void SetItem(int index, T item)
        {
            lock (_syncRoot) base.SetItem(index, item);
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            lock (_syncRoot) base.MoveItem(oldIndex, newIndex);
        }

        protected override void ClearItems()
        {
            lock (_syncRoot) base.ClearItems();
        }
    }
}
