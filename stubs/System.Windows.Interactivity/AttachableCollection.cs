// Stand-in for System.Windows.Interactivity, written from its callers in this project:
// a collection whose items are attached to the collection's element while they are in it.
using System.Collections.ObjectModel;

namespace System.Windows.Interactivity
{
    public abstract class AttachableCollection<T> : Collection<T> where T : class, IAttachedObject
    {
        internal AttachableCollection()
        {
        }

        public DependencyObject AssociatedObject { get; private set; }

        internal void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = dependencyObject;
            foreach (T item in this)
                item.Attach(dependencyObject);
        }

        internal void Detach()
        {
            foreach (T item in this)
                item.Detach();
            AssociatedObject = null;
        }

        protected override void InsertItem(int index, T item)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));
            if (Contains(item))
                throw new InvalidOperationException("The item is already in the collection.");
            if (AssociatedObject != null)
                item.Attach(AssociatedObject);
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, T item)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));
            if (AssociatedObject != null)
                item.Attach(AssociatedObject);
            this[index].Detach();
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Detach();
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (T item in this)
                item.Detach();
            base.ClearItems();
        }
    }
}
