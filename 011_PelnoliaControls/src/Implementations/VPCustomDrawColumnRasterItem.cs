/*
 * Keeps an ordered list of custom-draw column descriptors, each with an Index equal to its list
 * position and a ushort Mask used for lookups. Add and Insert renumber every item after changing
 * the list. These methods hide the List<T> members rather than override them, so the numbering is
 * kept only when they are called through a VPCustomDrawColumns reference.
 */
using System.Collections.Generic;
using System.Linq;


namespace Pelnolia.Controls.Implementations
{
    public class VPCustomDrawColumns : List<VPCustomDrawColumnRasterItem>
    {
        public ushort ColumnMask { get; set; }

        /// <summary>
        /// A ushort argument selects this Mask lookup, which returns the first match or null; an
        /// int argument still reaches the base List indexer by position.
        /// </summary>
        public VPCustomDrawColumnRasterItem this[ushort mask]
        {
            get { return this.FirstOrDefault(col => mask == col.Mask); }
        }

        public new void Add(VPCustomDrawColumnRasterItem item)
        {
            base.Add(item);
            SetListitemIndexes();
        }

        public new void Insert(int index, VPCustomDrawColumnRasterItem item)
        {
            base.Insert(index, item);
            SetListitemIndexes();
        }

        public bool Contains(int index)
        {
            return (this.Any(col => col.Index == index));
        }

        public bool Contains(ushort mask)
        {
            return (this.Any(col => mask == col.Mask));
        }

        /// <summary>
        /// Looks the item up by its Index value, not by list position, and returns false when no
        /// item has that Index.
        /// </summary>
        public new bool Remove(int index)
        {
            return Contains(index) && base.Remove(GetItemByIndex(index));
        }

        /// <summary>
        /// Numbers the items 0 to Count-1 in list order. For example, Insert(0, C) into [A(0),
        /// B(1)] gives C(0), A(1), B(2).
        /// </summary>
        private void SetListitemIndexes()
        {
            int index = 0;
            foreach (var col in this) col.Index = index++;
        }

        private VPCustomDrawColumnRasterItem GetItemByIndex(int index)
        {
            return this.FirstOrDefault(col => col.Index == index);
        }
    }

    public class VPCustomDrawColumnRasterItem
    {
        #region Properties

        public System.Action<int> NotifyDisplayFormatIdChangedAction { get; set; }

        public int Index { get; internal set; }

        public string Label { get; private set; }

        public double Width { get; private set; }

        public string Description { get; private set; }

        public ushort Mask { get; set; }

        public int DisplayFormatId { get; set; }

        #endregion

        public VPCustomDrawColumnRasterItem(string header, double width)
        {
            Label = header;
            Width = width;
        }

        public VPCustomDrawColumnRasterItem(string header, string description, double width)
        {
            Label = header;
            Width = width;
            Description = description;
        }

        /// <summary>
        /// Width has a private setter, so this method is the only way to change it after
        /// construction.
        /// </summary>
        public void SetColumnWidth(double newWidth)
        {
            Width = newWidth;
        }
    }
}
