/*
 * Represents one object dictionary index row with its child sub item rows, built from a device and
 * the owning dictionary view model. Value fields start empty and are filled later. CopyItem
 * transfers display state from one item onto another, including its sub items.
 */
using System;
using System.Collections.ObjectModel;

namespace EcViewModel.ItemVM
{
    public class CoeOdViewModelItem : CoeOdViewModelItemBase
    {
        #region Public properties

        public uint Index { get; set; }
        public string IndexAsString { get; set; }
        public ObservableCollection<CoeOdViewModelSubItem> SubItems { get; set; }

        #endregion

        public CoeOdViewModelItem(TreeVM.DeviceViewModel deviceVm,
            CoeOdViewModel parent, uint index, string name)
            : base(deviceVm, parent)
        {
            Index = index;
            // X4 pads to at least four hex digits: index 4096 becomes "0x1000" and 16 becomes
            // "0x0010".
            IndexAsString = String.Format("0x{0:X4}", index);
            Name = name;
            Value = null;
            ValueToWrite = null;
            ValueAsString = "";
            TypeAsString = "";
            // Online and State are snapshots of the parent at construction and are not kept in
            // step here.
            Online = parent.Online;
            State = parent.State;
            CoeEntry = null;
        }

        #region Public methods

        /// <summary>
        /// Treats a null SubItems collection as zero sub items.
        /// </summary>
        public static int GetSubItemCount(CoeOdViewModelItem item)
        {
            if (item.SubItems == null)
            {
                return 0;
            }
            return item.SubItems.Count;
        }

        public static void CopyItem(
            CoeOdViewModelItem src,
            CoeOdViewModelItem dst)
        {
            dst.Value = src.Value;
            dst.Unit = src.Unit;
            dst.ValueToWrite = src.ValueToWrite;
            dst.EnumValues = src.EnumValues;
            dst.ValueAsString = src.ValueAsString;
            dst.TypeAsString = src.TypeAsString;
            dst.FontWeight = src.FontWeight;
            // With no source sub items, the destination's sub items are left as they are;
            // otherwise dst.SubItems must already exist, since Clear is called on it.
            if (src.SubItems != null)
            {
                dst.SubItems.Clear();
                for (int i = 0; i < src.SubItems.Count; i++)
                {
                    // After the Clear, this count check holds for every index, so dst ends up
                    // holding the same sub item objects as src, in the same order.
                    if (dst.SubItems.Count <= i)
                    {
                        dst.SubItems.Add(src.SubItems[i]);
                    }
                    dst.SubItems[i].Value = src.SubItems[i].Value;
                    dst.SubItems[i].Unit = src.SubItems[i].Unit;
                    dst.SubItems[i].ValueToWrite = src.SubItems[i].ValueToWrite;
                    dst.SubItems[i].EnumValues = src.SubItems[i].EnumValues;
                    dst.SubItems[i].ValueAsString = src.SubItems[i].ValueAsString;
                    dst.SubItems[i].TypeAsString = src.SubItems[i].TypeAsString;
                    dst.SubItems[i].TypeAsString = src.SubItems[i].TypeAsString;
                    dst.SubItems[i].FontWeight = src.SubItems[i].FontWeight;
                }
            }
        }

        #endregion
    }
}
