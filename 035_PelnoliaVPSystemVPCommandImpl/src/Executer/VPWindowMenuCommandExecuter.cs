/*
 * Builds the WINDOW command group and routes a set of request commands. It adds three main-menu
 * commands with separators between them (load standard layout, switch all tool windows, close all
 * documents), all executed by childExecuter. It also adds four request commands with negative ids
 * that this executer handles itself. Those four share a separately created project item tagged
 * with the environmentDialogs category. CanExecuteCommand disables everything while no
 * ProjectManager is reachable, and otherwise always enables the four request ids. ExecuteCommand
 * forwards only those four to the application manager's OnItemAction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.VPSystem.VPCommandImpl.Commands;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPCommandImpl.Executer
{
    public class VPWindowMenuCommandExecuter : VPSystemCommandExecuter
    {
        /// <summary>
        /// The four request ids are derived from this value by subtracting 0 to 3: -10000, -10001,
        /// -10002 and -10003. They are cast to the enum type, which C# allows for any int.
        /// </summary>
        private const int FrameworkTestCommandId = -10000;

        #region Properties

        /// <summary>
        /// Evaluated lazily on each enumeration, and null when Commands is null.
        /// </summary>
        public IEnumerable<IVPCommand> MainMenuCommands
        {
            get { return Commands?.Where(cmd => cmd.UiPlacement.IsMainMenu); }
        }

        #endregion Properties

        #region Constructor

        public VPWindowMenuCommandExecuter(IVPCommandManager ownerManager, VPItem businessContext, IVPCommandExecuter childExecuter) : base(ownerManager)
        {
            InitializeCommands(businessContext, childExecuter);
        }

        #endregion Constructor

        #region Methodes

        #region Methodes (initializing)

        private void InitializeCommands(VPItem item, IVPCommandExecuter childExecuter)
        {
            CommandContext = item;
            // A null item throws here, before any command is added.
            if (CommandContext == null) throw new NullReferenceException("The creation of command context instance is failed!");
            CommandGroup.Title.CaptionId = (int)EVPSystemCommandIdentifier.CaptionWindowMenu;
            CommandGroup.Identifier.Id = (int)EVPCommandGroupIdentifier.WINDOW;
            CommandGroup.Identifier.Name = EVPCommandGroupIdentifier.WINDOW.ToString();
            // main commands
            Commands.Add(
                    new VPCommand(childExecuter)
                    {
                        Identifier = {Name = "LoadDefaultLayout", Id = (int)EVPSystemCommandIdentifier.LoadStandardLayout},
                        Title = {CaptionId = (int)EVPSystemCommandIdentifier.CaptionWindowsLayoutNormal, ImageId = 3267},
                        UiPlacement = { IsMainMenu = true, IsMainQuickCommand = false },
                        CommandExecuter = childExecuter
                    });
            Commands.Add(new VPCommandSeparator { UiPlacement = { IsMainMenu = true } });
            Commands.Add(
                new VPCommand(childExecuter) 
                    {
                        Identifier = { Name = "SwitchAllToolWindows", Id = (int)EVPSystemCommandIdentifier.SwitchAllToolWindows },
                        Title = { CaptionId = (int)EVPSystemCommandIdentifier.CaptionWindowsToolwindowSwitch, ImageId = 3267 },
                        UiPlacement = { IsMainMenu = true, IsMainQuickCommand = false },
                        CommandExecuter = childExecuter
                    });
            Commands.Add(new VPCommandSeparator { UiPlacement = { IsMainMenu = true } });
            Commands.Add(
                new VPCommand(childExecuter)
                {
                    Identifier = { Name = "CloseAllDocuments", Id = (int)EVPSystemCommandIdentifier.CloseAllDocuments },
                    Title = { CaptionId = (int)EVPSystemCommandIdentifier.CaptionWindowsHideAll, ImageId = 3268 },
                    UiPlacement = { IsMainMenu = true, IsMainQuickCommand = false },
                    CommandExecuter = childExecuter
                });
            // Creates a new item on each call, separate from CommandContext. It serves only as the
            // business object of the four request commands below.
            var itemDataObject = VPItemDataObjectFactory.Instance.CreateDataObject(VPBindingManager.Instance.DataManagement.GetAccessor(VPBindingManager.Instance.DataManagement.DefaultConnector), 0);

            var projectItem = VPItemFactory.Instance.CreateItem(null, itemDataObject, null);

            projectItem.ItemData.ItemClass.Value = "";
            projectItem.ItemData.ItemType.Value = "project";
            projectItem.ItemData.ItemCategory.Value = "environmentDialogs";

            // The generic argument differs by id: -10002 uses object, while the other three use
            // EVPDialogButtonTypes.
            Commands.Add(new VPRequestCommand<EVPDialogButtonTypes>((EVPSystemCommandIdentifier)FrameworkTestCommandId) { BusinessObject = projectItem, CommandExecuter = this });
            Commands.Add(new VPRequestCommand<EVPDialogButtonTypes>((EVPSystemCommandIdentifier)(FrameworkTestCommandId - 1)) { BusinessObject = projectItem, CommandExecuter = this });
            Commands.Add(new VPRequestCommand<object>((EVPSystemCommandIdentifier)(FrameworkTestCommandId - 2)) { BusinessObject = projectItem, CommandExecuter = this });
            Commands.Add(new VPRequestCommand<EVPDialogButtonTypes>((EVPSystemCommandIdentifier)(FrameworkTestCommandId - 3)) { BusinessObject = projectItem, CommandExecuter = this });
        }

        #endregion Methodes (initializing)

        #region Methodes (executing)

        
        public override bool CanExecuteCommand(IVPCommand command, object parameter)
        {
            // Checked before the switch, so without a ProjectManager even the four request
            // commands are disabled.
            if (CommandManager?.ModelViewManager?.ProjectManager == null) return false;
            // enable command only if the project is valid
            if (command != null)
            {
                switch ((EVPSystemCommandIdentifier) command.Identifier.Id)
                {
                    case (EVPSystemCommandIdentifier)FrameworkTestCommandId:
                    case (EVPSystemCommandIdentifier)(FrameworkTestCommandId - 1):
                    case (EVPSystemCommandIdentifier)(FrameworkTestCommandId - 2):
                    case (EVPSystemCommandIdentifier)(FrameworkTestCommandId - 3):
                        return true;
                }
            }
            // A null command or any other id is decided by the base.
            return base.CanExecuteCommand(command, parameter);
        }

        public override void ExecuteCommand(IVPCommand command, object parameter)
        {
            // A null command or any id outside the four request ids does nothing here. The
            // childExecuter commands are expected to run through their own executer.
            if (command != null)
            {
                switch ((EVPSystemCommandIdentifier)command.Identifier.Id)
                {
                    case (EVPSystemCommandIdentifier)FrameworkTestCommandId:
                    case (EVPSystemCommandIdentifier)(FrameworkTestCommandId - 1):
                    case (EVPSystemCommandIdentifier)(FrameworkTestCommandId - 2):
                    case (EVPSystemCommandIdentifier)(FrameworkTestCommandId - 3):
                        // Passes the registered command itself, not a clone as the report executer
                        // does, along with its shared project item.
                        CommandManager.ModelViewManager?.ApplicationManager?.OnItemAction(command.BusinessObject, command);
                        break;
                }
            }
        }

        #endregion Methodes (executing)

        #region Methodes (clean)

        public void Dispose()
        {
        }

        #endregion Methodes (clean)

        #endregion Methodes
    }
}
