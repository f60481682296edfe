/*
 * Carries list selection tracking over to trees. Both trees are flattened depth-first, each item
 * before its sub-items, and the flat lists go to a wrapped ListSelectionHelper. Its SelectedItem,
 * LastAction and SupportUpdateListSelection are passed through unchanged.
 */
using System;
using System.Collections.Generic;

using EcCore;

namespace EcViewModel.ItemVM
{
    public class TreeSelectionHelper
    {
        /// <summary>
        /// Adds a way to list children; a null result marks a leaf.
        /// </summary>
        public interface IItem : ListSelectionHelper.IItem
        {
            IEnumerable<IItem> GetTreeSelectionSubItems();
        }

        private readonly ListSelectionHelper _listSelectionHelper = new ListSelectionHelper();
        
        public Object SelectedItem
        {
            get { return _listSelectionHelper.SelectedItem; }
            set { _listSelectionHelper.SelectedItem = value; }
        }
        
        public ListSelectionHelper.ELastAction LastAction
        {
            get { return _listSelectionHelper.LastAction; }
            set { _listSelectionHelper.LastAction = value; }
        }
        
        public bool SupportUpdateListSelection
        {
            get { return _listSelectionHelper.SupportUpdateListSelection; }
            set { _listSelectionHelper.SupportUpdateListSelection = value; }
        }

        /// <summary>
        /// A null source returns true without any comparison. Otherwise the comparison and the
        /// result come from the wrapped helper, using the flattened lists.
        /// </summary>
        public bool Update(IEnumerable<IItem> src, IEnumerable<IItem> dst, IItem selectedItem)
        {
            if (src == null)
            {
                return true;
            }

            List<IItem> li1 = new List<IItem>();
            CollectItems(li1, src);

            List<IItem> li2 = new List<IItem>();
            CollectItems(li2, dst);

            return _listSelectionHelper.Update(li1, li2, selectedItem);
        }

        /// <summary>
        /// Pre-order recursion: A with children B and C, where B has child D, gives A, B, D, C.
        /// </summary>
        private static void CollectItems(ICollection<IItem> items, IEnumerable<IItem> treeItems)
        {
            foreach(IItem treeItem in treeItems)
            {
                items.Add(treeItem);

                IEnumerable<IItem> subItems = treeItem.GetTreeSelectionSubItems();
                if (subItems != null)
                {
                    CollectItems(items, subItems);
                }
            }
        }
    }
}
