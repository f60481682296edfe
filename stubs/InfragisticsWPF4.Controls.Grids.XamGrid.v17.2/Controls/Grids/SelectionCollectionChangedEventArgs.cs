// Stand-in for the Infragistics XamGrid SelectionCollectionChangedEventArgs, written from its
// callers in this project: what was selected before a change and what is selected after it.
namespace Infragistics.Controls.Grids
{
    using System;

    public class SelectionCollectionChangedEventArgs<T> : EventArgs
    {
        public SelectionCollectionChangedEventArgs(T previouslySelectedItems, T newSelectedItems)
        {
            PreviouslySelectedItems = previouslySelectedItems;
            NewSelectedItems = newSelectedItems;
        }

        public T PreviouslySelectedItems { get; }

        public T NewSelectedItems { get; }
    }
}
