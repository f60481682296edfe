using System;
using System.Collections.ObjectModel;
using System.Linq;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;

namespace Pelnolia.VPSystem.VPObjects.VPCollections
{
    /// <summary>
    /// The sub items of an item. Disposing the collection disposes the sub items.
    /// </summary>
    public class VPItemCollection : ObservableCollection<VPItem>, IDisposable
    {
        /// <summary>
        /// The item that holds this collection.
        /// </summary>
        public IVPItem Owner { get; set; }

        /// <summary>
        /// Returns a new collection of the same owner, components ordered by rack and slot;
        /// other items keep their order in front of them.
        /// </summary>
        public static VPItemCollection Sort(VPItemCollection items)
        {
            var sorted = new VPItemCollection { Owner = items?.Owner };
            if (items == null)
                return sorted;

            foreach (var item in items.OrderBy(i => i is IVPComponent ? 1 : 0)
                                      .ThenBy(i => (i as IVPComponent)?.RackNumber ?? 0)
                                      .ThenBy(i => (i as IVPComponent)?.SlotNumber ?? 0))
            {
                sorted.Add(item);
            }
            return sorted;
        }

        public void Dispose()
        {
            foreach (var item in this.ToList())
            {
                item?.Dispose();
            }
            Clear();
        }
    }
}
