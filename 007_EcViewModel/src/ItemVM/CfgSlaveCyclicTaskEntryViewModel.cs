/*
 * Holds one row of a slave's cyclic task view: a process variable with its display path, name,
 * data type, size and offset texts. The parent CfgSlaveCyclicTasks fills in all of them when it
 * builds its sync unit list. The row is a leaf in tree selection and shows its offset text in list
 * selection.
 */
using System.Collections.Generic;
using EcCore;
using EcViewModel.TreeVM;
using EcResources;
using EcViewPlugin;

namespace EcViewModel.ItemVM
{
    public class CfgSlaveCyclicTaskEntryViewModel : ViewModelBase, TreeSelectionHelper.IItem, ListSelectionHelper.IItem
    {
        /// <summary>
        /// Eltern Viewmodel (ConfigTasksVM)
        /// </summary>
        public CfgSlaveCyclicTasks Parent
        {
            get;
            set;
        }


        /// <summary>
        /// Name der Variable
        /// </summary>
        public string Name
        {
            get
            {
                // Parent must be set, or this throws. With the complete-name option on, the parent
                // has already put the custom name, or path plus name, into VariableName and left
                // VariablePath empty, so only VariableName is returned. Otherwise path and name
                // are joined directly: path "A" and name "B" give "AB".
                if (Parent.ChangeCompleteVariableName == true)
                {
                    return VariableName;
                }
                
                return VariablePath + VariableName;
            }
        }

        /// <summary>
        /// Pfad der Variable
        /// </summary>
        public string VariablePath
        {
            get;
            set;
        }

        /// <summary>
        /// Name der Variable
        /// </summary>
        public string VariableName
        {
            get;
            set;
        }



        /// <summary>
        /// Getyp der Variable
        /// </summary>
        public string Datatype
        {
            get;
            set;
        }



        /// <summary>
        /// Size der Variable
        /// </summary>
        public string Size
        {
            get;
            set;
        }



        /// <summary>
        /// Offset der Variable
        /// </summary>
        public string Offset
        {
            get;
            set;
        }

        #region IListSelectionItem, ISelectionTreeItem

        public string ToListSelectionItem()
        {
            return Offset;
        }

        public void UpdateListSelectionItem(ListSelectionHelper.IItem item)
        {
            ListSelectionHelper.CopyItemProperties(item, this, null);
        }

        public IEnumerable<TreeSelectionHelper.IItem> GetTreeSelectionSubItems()
        {
            // Null marks the row as having no tree children.
            return null;
        }

        #endregion
    }
}
