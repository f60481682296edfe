/*
 * Provides the symbol table that holds hardware variables. A nested creator builds this table, but
 * only after RegisterCreator has added that creator to the element factory, and only for item data
 * whose class, type, category and subCategory attribute all match. The constructor sets icons,
 * registers the element's commands, runs Initialize and then restyles the open command. OnDispose
 * unregisters those commands. Variables are gathered from the variable groups on each read, and
 * the changed state comes from the item data status. Paste handling is passed to the owning item,
 * and name checks also search the global symbol tables and the code unit names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Extension;
using Pelnolia.S7System.Extension.Environment;
using Pelnolia.S7System.Extension.VariableTable;
using Pelnolia.S7System.Implementation;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.Languages;
using Pelnolia.S7System.S7Variable;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPFolders;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Extension;

namespace Pelnolia.S7System.S7VariableTable
{
    public class S7SymbolTableHwConfiguration : VPS7SymbolTableBase, IVPTreeItemPaste, IVPCommandExecuter
    {
        #region static methods

        /// <summary>
        /// Factory hook that decides from raw item data whether this table type should be built.
        /// </summary>
        private class VPS7SymbolTableHwConfigurationCreator : VPElementFactoryCreator
        {
            public override VPElement Create(IVPItemOwner ownerDevice, IVPItemDataObject data, IVPProject ownerProject)
            {
                if (data == null)
                    return null;

                // All four conditions must match; null data or any mismatch returns null, meaning
                // this creator does not handle the data.
                if (data.ItemClass.Value == "element" &&
                    data.ItemType.Value == "SymbolTable" &&
                    data.ItemCategory.Value == "variables" &&
                    data.Data.Attributs.GetValue("subCategory", "value") == "hardwarevariables")
                    return new S7SymbolTableHwConfiguration(ownerDevice, data, ownerProject);

                return null;
            }
        }

        /// <summary>
        /// Returns whatever the element factory reports for the registration.
        /// </summary>
        public static bool RegisterCreator()
        {
            var creator = new VPS7SymbolTableHwConfigurationCreator();

            return VPElementFactory.Instance.RegisterCreator(creator);
        }

        #endregion static methods

        /// <summary>
        /// Cache filled the first time Commands is read and reused after that.
        /// </summary>
        private IVPCommands _commands;

        #region properties

        public override EVDViewModelInterfaceType InterfaceType
        {
            get { return EVDViewModelInterfaceType.HardwareSymbolicInterface; }
        }

        public override bool CanRename
        {
            get { return false; }
        }

        /// <summary>
        /// Builds a new collection on every read by concatenating each group's variables in group
        /// order, so adding to or removing from the result does not change the groups.
        /// </summary>
        public override VPS7VariableCollection<VPS7SymbolVariable> Variables
        {
            get
            {
                VPS7VariableCollection<VPS7SymbolVariable> variables = new VPS7VariableCollection<VPS7SymbolVariable>();

                VariableGroups.ForEach(item => variables.AddRange(item.Variables));

                return variables;
            }
        }

        /// <summary>
        /// Reports changed only for Modified or Generated status. Setting false does nothing, so
        /// the flag cannot be cleared through this setter.
        /// </summary>
        public override bool IsChanged
        {
            get { return ItemData.Status == EVPItemStatus.Modified || ItemData.Status == EVPItemStatus.Generated; }

            set
            {
                if (value)
                    this.SetObjectAsChanged();
            }
        }

        #endregion properties

        #region constructotr - destructor

        protected S7SymbolTableHwConfiguration(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject) :
            base(owner, data, ownerProject)
        {
            ItemUI.ImageSource = "/Pelnolia.Icons;component/S7Code/SystemSymbolTable_16.png";
            ItemUI.DragImageSource = "/Pelnolia.Icons;component/S7Code/SystemSymbolTable_48.png";

            ItemUI.ItemTree.IsVisible = true;
            ItemUI.IsItemInfo = true;

            // Commands are registered before Initialize. ChangeIconForOpenCommand runs last and,
            // by reading Commands, causes the command list to be generated.
            VPBindingManager.Instance.ModelViewManager.CommandManager.RegisterCommands(this, null);

            Initialize();

            ChangeIconForOpenCommand();
        }

        /// <summary>
        /// Looks up the command named openSymbolTable. If it is missing or not a VPCommand, the
        /// icon stays unchanged.
        /// </summary>
        private void ChangeIconForOpenCommand()
        {
            IVPCommand command = Commands?.FirstOrDefault(x => x.Identifier.Name == "openSymbolTable");
            if (command is VPCommand cmd)
            {
                cmd.Title.ImageId = 0x281E;
                cmd.Title.ImagePath = "/Pelnolia.Icons;component/S7Code/SystemSymbolTable_16.png";
            }
        }

        /// <summary>
        /// The finally block makes sure base cleanup still runs if unregistering throws.
        /// </summary>
        protected override void OnDispose()
        {
            try
            {
                VPBindingManager.Instance.ModelViewManager.CommandManager.UnregisterCommands(this);
            }
            finally
            {
                base.OnDispose();
            }
        }

        #endregion constructotr - destructor

        #region public methods

        /// <summary>
        /// Notifications are turned off during setup and turned back on in finally, even when
        /// base.Initialize or GetTableId throws.
        /// </summary>
        public sealed override void Initialize()
        {
            try
            {
                NotificationActive = false;

                base.Initialize();

                GetTableId();

                // Default tables forbid adding new items but still allow removal.
                if (Type == EVDVariableTableType.Default)
                {
                    AllowNew = false;
                    AllowRemove = true;
                }
            }
            finally
            {
                NotificationActive = true;
            }
        }

        /// <summary>
        /// An unchanged table returns true without doing any work. A changed table exchanges its
        /// change info and writes its table id. Only UserDefined tables continue to the base
        /// exchange; every other type returns true.
        /// </summary>
        public override bool Exchange()
        {
            if (IsChanged)
            {
                ChangeInfo.Exchange();

                SetTableId();

                if (Type == EVDVariableTableType.UserDefined)
                    return base.Exchange();
            }

            return true;
        }

        /// <summary>
        /// Finds this table's node in the cloned report data by DataGuid. It then writes related
        /// variables from the all-variables table into that node before the base class prepares the
        /// rest.
        /// </summary>
        public override bool PrepareReportData(IVPItemDataObject clonedReportData)
        {
            IVPItemDataObject modifiedReportData = clonedReportData.FindObjectDataById(ItemData.DataGuid);

            IVPS7AliasVariableTable variableTableUsed = VPSymbolicSynchronisationHelper.GetVariableTable(this, EVDViewModelInterfaceType.AllVariablesSymbolicInterface);

            VPSymbolicSynchronisationHelper.WriteRelatedVariablesToDataContainer(variableTableUsed, this, modifiedReportData);

            return base.PrepareReportData(clonedReportData);
        }

        /// <summary>
        /// Checks run in order and stop at the first hit: the base check, then every table in the
        /// first global symbol table container, then code unit names compared case-insensitively in
        /// the current culture. If no container is found, code units are not checked. Any exception
        /// is flushed and the result gathered so far is returned.
        /// </summary>
        public override bool IsVariableNameExist(object sender, string newName)
        {
            bool result = false;

            try
            {
                result = base.IsVariableNameExist(sender, newName);

                if (result)
                    return true;

                // Falls back to the owner project's S7 instance when this element has no S7
                // project of its own.
                IVPS7Project project =
                    this.GetS7Project() ?? OwnerProject.GetS7ProjectInstance<IVPS7Project>();

                var table = project?.GlobalSymbolTableFolders?.OfType<IVPSymbolTableContainer>().FirstOrDefault()?.UnionOfSymbolTables.ToList();
                if (table != null)
                {
                    result = table.Any(variableTable => variableTable.ExistVariable(sender, newName));
                    if (result)
                        return true;

                    result = project.GetCodeUnits.CodeUnits.Any(cu => string.Equals(cu.Name, newName, StringComparison.CurrentCultureIgnoreCase));
                }
            }
            catch (System.Exception ex)
            {
                new VPSystemException(this, @"::IsVariableNameExist", ex).Flush();
            }

            return result;
        }

        #endregion public methods

        #region Voll-Properties

        public override string TooltipHeader
        {
            // Tooltip texts come from the language manager by numeric text id.
            get { return VPS7SystemLanguageManager.Instance.GetText(20000171); }
        }

        public override string TooltipDescription
        {
            get
            {
                // The description ends with the number of variables returned by UnionOfVariables.
                return string.Format("{0} {1}", VPS7SystemLanguageManager.Instance.GetText(20001021), this.UnionOfVariables().Count());
            }
        }

        public override string TooltipRemark
        {
            get
            {
                return VPS7SystemLanguageManager.Instance.GetText(20001022) + "\n" + VPS7SystemLanguageManager.Instance.GetText(20001005) + "\n" + VPS7SystemLanguageManager.Instance.GetText(20001023);
            }
        }

        #endregion Voll-Properties

        #region IVPCommand implementation

        public override IVPCommands Commands
        {
            get
            {
                if (_commands == null)
                    _commands = VPBindingManager.Instance.ModelViewManager.CommandManager.Factory.GenerateCommands(this);

                return _commands;
            }
        }

        /// <summary>
        /// Every command is disabled when the element owns itself or the command is null.
        /// </summary>
        public override bool CanExecuteCommand(IVPCommand command, object parameter)
        {
            if (ItemOwner?.Equals(this) == true || command == null)
                return false;

            switch (command.Identifier.Name)
            {
                case "print":
                case "openSymbolTable":
                case "renameSymbolTable":
                    return true;

                case "pasteClipboard":
                    {
                        return CanPasteItem();
                    }

                case "deleteSymbolTable":
                case "activateSymbolTable":
                    {
                        // Delete sets the status to Undefined, so a deleted table can no longer be
                        // deleted or activated. Default tables can never be deleted or activated.
                        return Type != EVDVariableTableType.Default && !(ItemData.Status == EVPItemStatus.Undefined);
                    }

                case "copyClipboard":
                    {
                        return CanCopyItem();
                    }

                default:
                    return false;
            }
        }

        public override void ExecuteCommand(IVPCommand command, object parameter)
        {
            // A null command raises a generic element action instead of a command action.
            if (command == null)
            {
                VPBindingManager.Instance.ModelViewManager.EventManager?.OnElementAction(this);
                return;
            }

            switch (command.Identifier.Name)
            {
                case "deleteSymbolTable":
                    {
                        // The status is set to Undefined before the table is marked as deleted.
                        // CanExecuteCommand uses that status to block delete and activate from
                        // then on.
                        ItemData.Status = EVPItemStatus.Undefined;
                        this.SetObjectAsDeleted();
                        break;
                    }

                // Rename is accepted but does nothing, which matches CanRename returning false.
                case "renameSymbolTable":
                    break;

                case "activateSymbolTable":
                    {
                        IsActive = true;
                        break;
                    }

                case "pasteClipboard":
                    {
                        PasteItem();
                        break;
                    }

                case "print":
                    {
                        VPBindingManager.Instance.ModelViewManager.CommandManager.ExecutePrintCommand(this);
                        break;
                    }

                case "copyClipboard":
                    {
                        CopyItem();
                        break;
                    }

                // Unrecognised command names are forwarded to the event manager as item actions.
                default:
                    VPBindingManager.Instance.ModelViewManager.EventManager?.OnItemAction(this, command);
                    break;
            }
        }

        /// <summary>
        /// Forwards the paste to the owner. The self-owner check stops this method from calling
        /// itself again without end.
        /// </summary>
        public void PasteItem()
        {
            if (ItemOwner != this)
            {
                if (ItemOwner is IVPTreeItemPaste item)
                {
                    item.PasteItem();
                }
            }
        }

        /// <summary>
        /// Returns false when there is no owner, the owner is this element, or the owner does not
        /// support pasting.
        /// </summary>
        public bool CanPasteItem()
        {
            if (ItemOwner != this)
            {
                if (ItemOwner is IVPTreeItemPaste item)
                    return item.CanPasteItem();
            }

            return false;
        }

        #endregion IVPCommand implementation
    }
}
