using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Extension.Element;
using Pelnolia.S7System.Extension.VariableTable;
using Pelnolia.S7System.Implementation;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Variable;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.Datamanagement.Serialize;
using Pelnolia.VPSystem.VPManagement.DragDropManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPFolders;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.S7VariableTable
{
    /// <summary>
    /// Basic class for variable tables.
    /// </summary>
    public abstract class VPS7SymbolTableBase : S7SymbolTableChangeInfo<VPS7SymbolVariable>, IVPS7AliasVariableTable, IVPFolderOwner, IVPTreeItemExtension, IVPTreeItemTooltipOwner, IVPTreeItemDelete, IVPTreeItemOpen, IVPTreeItemMultiselect, IVPTreeItemCopyExtended, IVPDropTarget
    {
        #region fields
        private bool _isActive;
        #endregion

        /// <summary>
        /// Marks the variable table as changed or not changed
        /// </summary>
        public override abstract bool IsChanged { get; set; }

        /// <summary>
        /// Interface type of the table. Has to be provided by derived classes.
        /// </summary>
        public override abstract EVDViewModelInterfaceType InterfaceType { get; }

        /// <summary>
        /// Commands of the table. Has to be provided by derived classes.
        /// </summary>
        public abstract IVPCommands Commands { get; }

        /// <summary>
        /// Checks whether the command can be executed. Has to be provided by derived classes.
        /// </summary>
        public abstract bool CanExecuteCommand(IVPCommand command, object parameter);

        /// <summary>
        /// Executes the command. Has to be provided by derived classes.
        /// </summary>
        public abstract void ExecuteCommand(IVPCommand command, object parameter);

        #region properties
        /// <summary>
        /// Get the table type of the symboltable
        /// </summary>
        public EVDVariableTableType Type
        {
            // The stored value is read as uint and cast through int to the enum. A value with no
            // matching enum member is not rejected here.
            get { return (EVDVariableTableType)(int)ItemData.Definitions.GetValue<uint>("type", "value"); }
        }

        /// <summary>
        /// Get/Set the tableId of the variable table
        /// </summary>
        public Guid TableId { get; protected set; }

        /// <summary>
        /// Get/Set whether the table is active
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                // The busy image is cleared on every assignment, including when the table is set
                // inactive.
                ItemUI.ItemInfo.BusyImageSource = string.Empty;
                _isActive = value;

                // Only activation is propagated through SetObjectActive. Setting false just stores
                // the flag.
                if (_isActive)
                    this.SetObjectActive();
            }
        }

        /// <summary>
        /// Variables of the table. Has to be provided by derived classes.
        /// </summary>
        public override abstract VPS7VariableCollection<VPS7SymbolVariable> Variables { get; }
        #endregion

        #region constructors

        /// <summary>
        /// Constructor
        /// </summary>
        protected VPS7SymbolTableBase(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
        }
        #endregion

        #region copy paste
        /// <summary>
        /// copy the symboltable to the cliboard
        /// </summary>
        protected void CopyToClipboard()
        {
            // The tree node of this item is copied, not the table's data object directly.
            VPBindingManager.Instance.ProjectTreeActionManager.ProjectTreeActionCopyManager.CopyToClipboard(ItemUI.ItemTree);
        }
        #endregion

        #region Implementation Helpers
        /// <summary>
        /// Get the id of the table
        /// </summary>
        protected void GetTableId()
        {
            // The id is read from the definitions. A missing or unparsable value yields a fresh
            // random Guid, so every load without a stored id gets a different TableId until
            // SetTableId persists it.
            var tableId = ItemData.Definitions.GetValue("tableId", "value");
            Guid newTableId;
            TableId = Guid.TryParse(tableId, out newTableId) ? newTableId : Guid.NewGuid();
        }

        /// <summary>
        /// Set the id of the table
        /// </summary>
        protected void SetTableId()
        {
            // SetTableId is the counterpart of GetTableId. Without this call a generated id is not
            // kept in the definitions.
            ItemData.Definitions.SetValue("tableId", "value", TableId, Pelnolia.VPSystem.VPManagement.VPDataConvertFunction.EVPValueType.Guid);
        }

        /// <summary>
        /// Set the variable
        /// </summary>
        /// <param name="s7Variable"></param>
        /// <returns></returns>
        bool IVPS7AliasVariableTable.AppendVariable(IVPS7Variable s7Variable)
        {
            return AppendVariableInternal(s7Variable);
        }

        /// <summary>
        /// Appends the variable. Can be overridden by derived classes.
        /// </summary>
        /// <param name="s7Variable"></param>
        protected virtual bool AppendVariableInternal(IVPS7Variable s7Variable)
        {
            // The variable is stamped with this table's id before appending, so it already carries
            // its target table when added. Non-symbol variables are appended without an id.
            SetTableIdForVariable(s7Variable);
            return AppendVariable(s7Variable, null, true, true);
        }

        private void SetTableIdForVariable(IVPS7Variable s7Variable)
        {
            var symbolVariable = s7Variable as IVPS7SymbolVariable;

            if (symbolVariable != null)
            {
                SetTableIdForVariableInternal(symbolVariable);
            }
        }

        private void SetTableIdForVariableInternal(IVPS7SymbolVariable s7SymbolVariable)
        {
            // Only an empty TargetTableId is filled in. A variable that already points to another
            // table keeps that id, so re-appending never moves its target.
            if (s7SymbolVariable.TargetTableId == Guid.Empty)
            {
                s7SymbolVariable.TargetTableId = TableId;
            }
        }

        /// <summary>
        /// set id from table into variable
        /// </summary>
        /// <param name="s7SymbolVariable"></param>
        protected void SetTableIdForVariable(IVPS7SymbolVariable s7SymbolVariable)
        {
            SetTableIdForVariableInternal(s7SymbolVariable);
        }

        /// <summary>
        /// All variables with this address
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public IEnumerable<IVPS7SymbolVariable> GetVariablesByAddress(string address)
        {
            // This flattens the variables of all groups. An empty or null address always yields an
            // empty sequence, and variables with a null Address never match. Matching ignores
            // case, so "MW10" and "mw10" are equal.
            return VariableGroups
                .Select(variableGroup => variableGroup.Variables)
                .SelectMany(variables => variables)
                .Where(item => item != null && !string.IsNullOrEmpty(address) && item.Address?.Equals(address, StringComparison.InvariantCultureIgnoreCase) == true);
        }
        #endregion

        #region implementation of IVPTreeItem

        #region implementation of IVPTreeItemHeaderInfo
        public string TreeCaption { get { return ItemData.Configurations.Name; } }

        public IEnumerable<object> TreeItems
        {
            get
            {
                // The tree shows only this table as its single item.
                yield return this;
            }
        }

        /// <summary>
        /// Null is returned instead of an empty sequence.
        /// </summary>
        public IEnumerable<VPObject> TreeBusinessItems { get { return null; } }

        public IVPCommand MainCommand
        {
            // This is the first command flagged as main. It is null when there is none, and then
            // OpenItem does nothing.
            get { return Commands.FirstOrDefault(cmd => (cmd.Identifier.IsMainCommand)); }
        }
        #endregion

        #region implementation of IVPTreeItemExtension
        public string Caption
        {
            get { return ItemData.Configurations.Name; }
            set
            {
                ItemData.Configurations.Name = value;
                UICaption = value;
                // Both the tree caption and the tooltip read the name, so both get change
                // notifications once the name is stored.
                ItemUI.ItemTree.OnPropertyChanged("TreeCaption");
                OnPropertyChanged("Tooltip");
            }
        }

        /// <summary>
        /// show the command action tooltip text
        /// </summary>
        public string TooltipMessage { get { return TreeCaption; } }

        /// <summary>
        /// show the command action tooltip image
        /// </summary>
        public System.Windows.Media.Imaging.BitmapSource TooltipPreviewImage { get { return null; } }

        /// <summary>
        /// show the command action tooltip text. Has to be provided by derived classes.
        /// </summary>
        public abstract string TooltipHeader { get; }

        /// <summary>
        /// show the command action tooltip text. Has to be provided by derived classes.
        /// </summary>
        public abstract string TooltipDescription { get; }

        /// <summary>
        /// show the command action tooltip text. Has to be provided by derived classes.
        /// </summary>
        public abstract string TooltipRemark { get; }
        #endregion

        #region implementation of IVPTreeItemDelete

        public IVPCommand DeleteCommand
        {
            get
            {
                // The lookup goes by the fixed name "deleteSymbolTable", so derived Commands must
                // register a command under exactly that name for deletion to work.
                return Commands.GetCommandByName("deleteSymbolTable");
            }
        }
        #endregion

        #endregion

        #region implementation of IVPS7AliasVariableTable
        /// <summary>
        /// append a group to the variable table
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        IVPS7VariableGroup IVPVariableTableInterfaceOwner.AppendVariableGroup(string group)
        {
            return AppendVariableGroup(group);
        }
        #endregion

        #region implementatipon of IVPActionObject
        #region open
        /// <summary>
        /// the item has to be opend
        /// </summary>
        public void OpenItem()
        {
            // The null-conditional call makes opening a no-op when no main command exists,
            // although CanOpenItem always reports true.
            MainCommand?.Execute();
        }

        /// <summary>
        /// the item can be opend
        /// </summary>
        /// <returns></returns>
        public bool CanOpenItem()
        {
            return true;
        }
        #endregion open

        #region multiselect
        public bool CanMultiselectItem(IList<IVPTreeItem> selectedItems)
        {
            // Every selected item must be owned either by an alias variable table or by a symbol
            // table container that has no S7 project as owner. A single other item blocks the
            // multiselect. An empty list allows it.
            return selectedItems.All(x => ((x.ItemUI.ItemUIOwner is IVPS7AliasVariableTable) || (x.ItemUI.ItemUIOwner is IVPSymbolTableContainer && !VPProjectTreeHelper.HasS7ProjectAsOwner(x.ItemUI.ItemUIOwner))));
        }
        #endregion multiselect

        #region copy

        public void CopyItem()
        {
            CopyToClipboard();
        }

        public virtual bool CanCopyItem()
        {
            return true;
        }
        #endregion
        #endregion

        #region implementation of IVPExchangeable

        /// <summary>
        /// Exchange and TransferVariablesToDataObjectContent run before serializing, so the XML
        /// snapshot taken next includes the related variables written into ItemData. Changing the
        /// order would serialize stale content.
        /// </summary>
        public XDocument GetSerializedDataObjectStructure()
        {
            Exchange();
            TransferVariablesToDataObjectContent();

            var dataObjectStructure = new VPDataObjectXmlSerializer(String.Empty).SerializeDataObjectStructureToXml(ItemData);

            // After the snapshot is taken, the "variables" configuration of ItemData is reset to
            // an empty container root. The returned document keeps the variables, but the live
            // data object no longer carries them. The all-variables table is skipped here, as in
            // TransferVariablesToDataObjectContent.
            if (this.InterfaceType != EVDViewModelInterfaceType.AllVariablesSymbolicInterface)
            {
                // This is not a copy: deserializedStructure refers to the same ItemData instance,
                // so the SetValue below changes the table's own data.
                var deserializedStructure = ItemData;
                deserializedStructure.Configurations.SetValue("variables", "x_value", VPS7VariableOwnerExtension.GetVariablesContainerXmlRoot(), Pelnolia.VPSystem.VPManagement.VPDataConvertFunction.EVPValueType.Xml);
            }
            return dataObjectStructure;
        }
        #endregion

        #region implementation of IVPS7VariableOwner

        /// <summary>
        /// Only tables other than the all-variables table copy their related variables into
        /// ItemData. The all-variables table is itself the source, so nothing is written for it.
        /// </summary>
        public void TransferVariablesToDataObjectContent()
        {
            if (this.InterfaceType != EVDViewModelInterfaceType.AllVariablesSymbolicInterface)
            {
                var allVariables = VPSymbolicSynchronisationHelper.GetVariableTable((IVPS7VariableOwner)this, EVDViewModelInterfaceType.AllVariablesSymbolicInterface);

                // If no all-variables table is found, nothing is written, not even the
                // plcContextId.
                if (allVariables != null)
                {
                    VPSymbolicSynchronisationHelper.WriteRelatedVariablesToDataContainer(allVariables, this, ItemData);

                    var cpuGuid = this.GetCpuDeviceOwner()?.ItemData?.DataGuid;

                    // plcContextId is set only when a CPU device owner with a data guid exists.
                    // Otherwise any earlier value stays as it was.
                    if (cpuGuid != null)
                    {
                        ItemData.Data.Attributs.SetValue("plcContextId", "value", cpuGuid.Value.ToString());
                    }

                }
            }
        }
        #endregion

        #region implementation of IVpTreeItem

        public EVPElementContentType GetTypeOfElement()
        {
            return EVPElementContentType.ProgramBlocksContent;
        }
        #endregion

        #region implementation of IVPDragTarget
        /// <summary>
        /// Is called whenever something is dragged over this object.
        /// </summary>
        /// <param name="dropInfo"></param>
        public void DragOver(IVPDropInfo dropInfo)
        {
            (ItemOwner as IVPDropTarget)?.DragOver(dropInfo);
        }

        /// <summary>
        /// Is called when something is dropped on this object.
        /// </summary>
        /// <param name="dropInfo"></param>
        public void Drop(IVPDropInfo dropInfo)
        {
            (ItemOwner as IVPDropTarget)?.Drop(dropInfo);
        }

        /// <summary>
        /// Is called when something is dragged out of this object.
        /// </summary>
        /// <param name="dropInfo"></param>
        public void DragLeave(IVPDropInfo dropInfo)
        {
            (ItemOwner as IVPDropTarget)?.DragLeave(dropInfo);
        }
        #endregion
    }
}
