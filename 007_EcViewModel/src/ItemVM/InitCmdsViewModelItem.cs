using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using EcCore;
using EcResources.Language;
using EcViewModel.DialogService;
using EcViewModel.DialogsVM;
using EcViewModel.TreeVM;

namespace EcViewModel.ItemVM
{
    /// <summary>
    /// ViewModel class for initialisation commands base item.
    /// </summary>
    public abstract class InitCmdsViewModelItem : ViewModelBase, ListSelectionHelper.IItem
    {
        #region Backing Fields

        /// <summary>
        /// Each command is created on first access and then reused for the lifetime of the item.
        /// </summary>
        private RelayCommand _moveUpCommand, _moveDownCommand, _editCommand, _deleteCommand, _copyCommand, _returnCommand;

        #endregion

        #region Public Properties

        /// <summary>
        /// Protocol
        /// </summary>
        public String Protocol { get; set; }

        /// <summary>
        /// Transition
        /// </summary>
        public String Transition { get; set; }

        /// <summary>
        /// Index (IDN VOE)
        /// </summary>
        public String Index { get; set; }

        /// <summary>
        /// Initialisation-Command data
        /// </summary>
        public String Data { get; set; }

        /// <summary>
        /// Comment
        /// </summary>
        public String Comment { get; set; }

        /// <summary>
        /// Indicates whether the initialisation command may be modified.
        /// </summary>
        public bool IsEditable { get; set; }

        /// <summary>
        /// ObjectAccess
        /// </summary>
        public String Access
        {
            get
            {
                // The access text only reflects IsEditable: not editable gives "none", otherwise
                // "read/write".
                if (!IsEditable)
                {
                    return Parent.LangMan[(int)EcLanguageManager.EcProductResLangItemIndex.EcProductResLangParInitCmdObjAccessNone].Text;
                }
                else
                {
                    return Parent.LangMan[(int)EcLanguageManager.EcProductResLangItemIndex.EcProductResLangParInitCmdObjAccessReadWrite].Text;
                }
            }
        }

        /// <summary>
        /// Indicates whether the initialisation command can be moved up in the Items collection.
        /// </summary>
        public bool CanMoveUp
        {
            // IsDisposing and IsEditable are checked before the subclass bounds check, so
            // CanMoveItem is never asked about fixed commands.
            get { return !IsDisposing && IsEditable && CanMoveItem(InitCmdObject, -1); }
        }

        /// <summary>
        /// Indicates whether the initialisation command can be moved down in the Items collection.
        /// </summary>
        public bool CanMoveDown
        {
            get { return !IsDisposing && IsEditable && CanMoveItem(InitCmdObject, 1); }
        }

        /// <summary>
        /// Indicates whether the initialisation command can be edited.
        /// </summary>
        public bool CanEdit
        {
            get
            {
                // Editing is limited to CoE and SoE. The comparison is case-sensitive and must
                // match the Protocol strings set in Update exactly.
                return !IsDisposing && IsEditable && (Protocol.Equals("CoE") || Protocol.Equals("SoE"));
            }
        }

        /// <summary>
        /// Indicates whether the initialisation command can be deleted.
        /// </summary>
        public bool CanDelete
        {
            get
            {
                return !IsDisposing && IsEditable;
            }
        }

        /// <summary>
        /// Indicates whether a copy operation on the initialisation command can be performed.
        /// </summary>
        public bool CanCopy
        {
            get
            {
                // Copying does not require IsEditable, so fixed commands can still be copied. It
                // does depend on the parent being able to create a command.
                return !IsDisposing && Parent.CanNew && (Protocol.Equals("CoE") || Protocol.Equals("SoE"));
            }
        }

        /// <summary>
        /// Indicates whether a return operation on the initialisation command can be performed.
        /// </summary>
        public bool CanReturn
        {
            get
            {
                return !IsDisposing && IsEditable;
            }
        }
  
        /// <summary>
        /// List containing the ToString representation of the values to selective editing for parameter/boolean
        /// </summary>
        public virtual IEnumerable EnumValues { get; set; }

        /// <summary>
        /// Specifies if Value to write element is editable or not
        /// </summary>
        public virtual bool CanChangeValueToWrite
        {
            get { return CanEdit; }
        }

        /// <summary>
        /// Value to write
        /// </summary>
        public virtual Object ValueToWrite
        {
            get
            {
                return Data;
            }

            set
            {
                // A null or non-string value clears Data to an empty string.
                if (value is String)
                {
                    Data = value as String;
                }
                else
                {
                    Data = "";
                }
            }
        }

        /// <summary>
        /// Data converted to string
        /// </summary>
        public virtual String DataAsString
        {
            get
            {
                return Data;
            }
        }

        /// <summary>
        /// Initialisation command object
        /// </summary>
        public object InitCmdObject { get; set; }

        /// <summary>
        /// Parent objects
        /// </summary>
        public InitCmdsViewModel Parent { get; set; }

        #endregion

        #region Commands

        /// <summary>
        /// Command for moving the initialisation command up in the Items collection.
        /// </summary>
        public ICommand MoveUpCommand
        {
            get
            {
                return _moveUpCommand ?? (_moveUpCommand = new RelayCommand(
                    param =>
                    {
                        MoveUp();
                    },
                    param => CanMoveUp));
            }
        }

        /// <summary>
        /// Command for moving the initialisation command down in the Items collection.
        /// </summary>
        public ICommand MoveDownCommand
        {
            get
            {
                return _moveDownCommand ?? (_moveDownCommand = new RelayCommand(
                    param =>
                    {
                        MoveDown();
                    },
                    param => CanMoveDown));
            }
        }

        /// <summary>
        /// Command for editing the initialisation command.
        /// </summary>
        public ICommand EditCommand
        {
            get
            {
                return _editCommand ?? (_editCommand = new RelayCommand(
                    param =>
                    {
                        Edit();
                    },
                    param => CanEdit));
            }
        }

        /// <summary>
        /// Command for deleting the initialisation command.
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return _deleteCommand ?? (_deleteCommand = new RelayCommand(
                    param =>
                    {
                        Delete();
                    },
                    param => CanDelete));
            }
        }

        /// <summary>
        /// Command for copying the initialisation command.
        /// </summary>
        public ICommand CopyCommand
        {
            get
            {
                return _copyCommand ?? (_copyCommand = new RelayCommand(
                    param =>
                    {
                        Copy();
                    },
                    param => CanCopy));
            }
        }

        /// <summary>
        /// Command for the Return of items
        /// </summary>
        public ICommand ReturnCommand
        {
            get
            {
                return _returnCommand ?? (_returnCommand = new RelayCommand(
                    param =>
                    {
                        Return();
                    },
                    param => CanReturn));
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Generates a string for usage as list store column element during list selection update
        /// </summary>
        /// <returns>Returns a string for usage as list store column element</returns>
        public String ToListSelectionItem()
        {
            // Key used to match items across list rebuilds, for example "CoE_" followed by the
            // generated name. Two commands with the same protocol and name give the same key.
            return String.Format("{0}_{1}", Protocol, Index);
        }

        /// <summary>
        /// Updates the values of this ListSelectioHelper.IItem with the values of another ListSelectioHelper.IItem.
        /// </summary>
        /// <param name="item">Specifies the item with new values.</param>
        public void UpdateListSelectionItem(ListSelectionHelper.IItem item)
        {
            ListSelectionHelper.CopyItemProperties(item, this, null);
            // An empty property name raises change notification for all properties, so every
            // binding re-reads the copied values.
            OnPropertyChanged("");
        }
        #endregion

        #region Command actions

        /// <summary>
        /// Moves the initialisation command up in the Items collection.
        /// </summary>
        private void MoveUp()
        {
            // This checks that the parent's current selection is still in Items, but the command
            // that is moved is this item's own InitCmdObject.
            if (FindIndex(Parent.Items, Parent.SelectedItem) != -1)
            {
                if (MoveItem(InitCmdObject, -1))
                {
                    // The move action is recorded before Update so the helper keeps the moved item
                    // selected.
                    Parent.ListSelectionHelper.LastAction = ListSelectionHelper.ELastAction.EMovedItem;
                    Parent.Update();
                }
            }
        }

        /// <summary>
        /// Moves the initialisation command down in the Items collection.
        /// </summary>
        private void MoveDown()
        {
            if (FindIndex(Parent.Items, Parent.SelectedItem) != -1)
            {
                if (MoveItem(InitCmdObject, 1))
                {
                    // Same ordering as in MoveUp: the action is recorded first, then the list is
                    // rebuilt.
                    Parent.ListSelectionHelper.LastAction = ListSelectionHelper.ELastAction.EMovedItem;
                    Parent.Update();
                }
            }
        }

        /// <summary>
        /// Edits the initialisation command.
        /// </summary>
        private void Edit()
        {
            EditItem(InitCmdObject);
        }

        /// <summary>
        /// Delete the initialisation command.
        /// </summary>
        private void Delete()
        {
            // Ask for deletion
            MessageBoxResult result = ServiceLocator.Resolve<IDialogService>().ShowMessageBox(Parent.MainVm, Parent.LangMan[(int)EcLanguageManager.EcProductResLangItemIndex.EcProductResLangInitCmdDlgMsgDelInitCmd].Text, EcDefaultSettings.ProductName, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

            // Answer yes?
            if (result == MessageBoxResult.Yes)
            {
                // Only a Yes answer deletes. No and Cancel leave the list unchanged, and nothing
                // is rebuilt if DeleteItem returns false.
                if (DeleteItem(InitCmdObject))
                {
                    Parent.ListSelectionHelper.LastAction = ListSelectionHelper.ELastAction.EDeletedItem;
                    Parent.Update();
                }
            }
        }

        /// <summary>
        /// Copies the initialisation command.
        /// </summary>
        private void Copy()
        {
            // Any object that is not a CoE command is treated as SoE. CanCopy limits this to CoE
            // and SoE items.
            if (InitCmdObject is EcSlaveCfgCoe.InitCmd)
            {
                // Copy initialisation command for Coe
                Parent.CreateNewCoe(InitCmdObject);
            }
            else
            {
                // Copy initialisation command for Soe
                Parent.CreateNewSoe(InitCmdObject);
            }
        }
        #endregion

        #region Local methods

        /// <summary>
        /// Finds the index of an item in a list.
        /// </summary>
        /// <param name="list">Collection of items.</param>
        /// <param name="initCmdObject">Item to find.</param>
        /// <returns>Index of the item if the item was found; otherwise -1.</returns>
        protected int FindIndex(IEnumerable<object> list, object initCmdObject)
        {
            int index = 0;

            foreach (var item in list)
            {
                // Items are compared by reference, not by value.
                if (item == initCmdObject)
                {
                    return index;
                }

                index++;
            }

            // Returned for an empty list or when the item is not found.
            return -1;    
        }

        /// <summary>
        /// Edits the initialisation command.
        /// </summary>
        /// <returns>true: Edit was successful, false: Otherwise</returns>
        protected abstract Boolean EditItem(Object initCmdObject);

        /// <summary>
        /// Delete the initialisation command.
        /// </summary>
        /// <returns>true: Delete was successful, false: Otherwise</returns>
        protected abstract Boolean DeleteItem(Object initCmdObject);

        /// <summary>
        /// Checks whether the initialisation command can be moved in the Items collection.
        /// </summary>
        /// <param name="initCmdObject">Initialisation command to move.</param>
        /// <param name="step">Step size for moving. -1 moves the initialisation command up 1 location; +1 moves the initialisation command down 1 location.</param>
        protected abstract Boolean CanMoveItem(Object initCmdObject, int step);

        /// <summary>
        /// Moves the initialisation command in the Items collection.
        /// </summary>
        /// <param name="initCmdObject">Initialisation command to move.</param>
        /// <param name="step">Step size for moving. -1 moves the initialisation command up 1 location; +1 moves the initialisation command down 1 location.</param>
        protected abstract Boolean MoveItem(Object initCmdObject, int step);
        /// <summary>
        /// Perform the return of items
        /// </summary>
        protected abstract void Return();
        #endregion
    }
}
