/*
 * Sets up the REPORTING command group: printReport, createReport, previewReport and printSingle,
 * all executed by this executer and carrying CommandContext as their BusinessObject. The
 * parameterless and manager constructors first build a placeholder item through the item factories
 * and tag it as a reporting project item. The third constructor instead takes a caller's item and
 * passes no owner manager. CanExecuteCommand enables print and create only while a project
 * solution is loaded, and always enables preview. ExecuteCommand wraps the parameter as report
 * exchange info and works on a clone of the command. For anything except preview, it stops with an
 * error while the active project has unsaved changes; otherwise it hands the clone to the
 * application manager's OnItemAction.
 */
using System;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPDocument;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPCommandImpl.Executer
{
    public class VPReportCommandExecuter : VPSystemCommandExecuter
    {
        #region Constructors

        public VPReportCommandExecuter() : base(null)
        {
            Initialize();
        }

        public VPReportCommandExecuter(IVPCommandManager ownerManager) : base(ownerManager)
        {
            Initialize();
        }

        /// <summary>
        /// Skips Initialize, so no placeholder item is built and none of its ItemData fields are
        /// set. A null item makes InitializeCommands throw.
        /// </summary>
        public VPReportCommandExecuter(VPItem businessContext) : base(null)
        {
            InitializeCommands(businessContext);
        }

        #endregion Constructors

        #region Methodes

        #region Methodes (initializing)

        private void Initialize()
        {
            //Create a hardcoded item for reporting
            var itemDataObject = VPItemDataObjectFactory.Instance.CreateDataObject(VPBindingManager.Instance.DataManagement.GetAccessor(VPBindingManager.Instance.DataManagement.DefaultConnector), 0);
            // Called before the ItemData fields below are set. By then InitializeCommands has
            // already assigned this item as the BusinessObject of every command.
            InitializeCommands(VPItemFactory.Instance.CreateItem(null, itemDataObject, null));
            if (CommandContext == null) return;
            CommandContext.ItemData.ItemClass.Value = "";
            CommandContext.ItemData.ItemType.Value = "project";
            CommandContext.ItemData.ItemCategory.Value = "environment";
            CommandContext.ItemData.ItemGroup.Value = "reporting";
        }

        private void InitializeCommands(VPItem item)
        {
            CommandContext = item;
            if (CommandContext == null) throw new NullReferenceException("The creation of command context instance is failed!");

            CommandGroup.Identifier.Id = (int)EVPCommandGroupIdentifier.REPORTING;
            CommandGroup.Identifier.Name = EVPCommandGroupIdentifier.REPORTING.ToString();
            // Uses a literal Caption, unlike the help and window groups, which use caption ids.
            CommandGroup.Title.Caption = "REPORTING";
            // Added first, so in the main menu this separator precedes the printReport and
            // createReport entries. previewReport and printSingle are kept out of both the main
            // menu and the quick commands.
            Commands.Add(new VPCommandSeparator { UiPlacement = { IsMainMenu = true } });
            // main commands
            Commands.Add(
                new VPCommand(this)
                    {
                        // Print (Single or Multiple)
                        Identifier = { Name = "printReport", Id = (int) EVPSystemCommandIdentifier.PrintReport},
                        Title = { CaptionId = (int)EVPSystemCommandIdentifier.CaptionMenuPrintExecute, ImageId = 3192 },
                        UiPlacement = { IsMainQuickCommand = true, IsMainMenu = true },
                        Parameter = "printReport",
                        BusinessObject = CommandContext
                    });
            Commands.Add(
                new VPCommand(this)
                    {
                        // Create & preview
                        Identifier = { Name = "createReport", Id = (int)EVPSystemCommandIdentifier.CreateReport },
                        Title = { CaptionId = (int)EVPSystemCommandIdentifier.CaptionMenuReportingVersionCreate, ImageId = 3194 },
                        UiPlacement = { IsMainQuickCommand = true, IsMainMenu = true },
                        Parameter = "createReport",
                        BusinessObject = CommandContext
                    });
            // Shares its caption id with createReport but uses a different image. It is the only
            // command here whose identifier is marked IsMainCommand.
            Commands.Add(
                new VPCommand(this)
                    {
                        // Preview
                        Identifier = { Name = "previewReport", Id = (int)EVPSystemCommandIdentifier.PreviewReport, IsMainCommand = true },
                        Title = { CaptionId = (int)EVPSystemCommandIdentifier.CaptionMenuReportingVersionCreate, ImageId = 12024 },
                        UiPlacement = { IsMainQuickCommand = false, IsMainMenu = false },
                        Parameter = "previewReport",
                        BusinessObject = CommandContext
                    });
            //This command is for report printing without execution
            Commands.Add(
                new VPCommand(this)
                    {
                        Identifier = { Name = "printSingle", Id = (int)EVPSystemCommandIdentifier.PrintSingleReport },
                        Title = { CaptionId = (int)EVPSystemCommandIdentifier.CaptionMenuPrintExecute, ImageId = 3192 },
                        UiPlacement = { IsMainQuickCommand = false, IsMainMenu = false },
                        Parameter = "printSingle",
                        BusinessObject = CommandContext
                    });
        }

        #endregion Methodes (initializing)

        #region Methodes (executing)

        public override bool CanExecuteCommand(IVPCommand command, object parameter)
        {
            // A null command is left for the base to decide, because the switch below needs an
            // identifier.
            if (command == null) return base.CanExecuteCommand(command, parameter);

            // blank project solution not allow save for any command of history,  
            // only when a project has been loaded, we allow normal exector to check for execute capbility
            switch ((EVPSystemCommandIdentifier) command.Identifier.Id)
            {
                case EVPSystemCommandIdentifier.PrintReport:
                case EVPSystemCommandIdentifier.CreateReport:
                case EVPSystemCommandIdentifier.PrintSingleReport:
                    // Any null link in the chain from CommandManager to ProjectSolution gives
                    // false, so these three commands stay disabled until a solution exists.
                    return CommandManager?.ModelViewManager?.ProjectManager?.ProjectSolution != null;
                case EVPSystemCommandIdentifier.PreviewReport:
                    // Preview does not depend on a loaded solution.
                    return true;
            }
            return base.CanExecuteCommand(command, parameter);
        }

        public override void ExecuteCommand(IVPCommand command, object parameter)
        {
            // A null command is ignored. Ids not listed in the switch fall through and nothing
            // happens.
            if (command == null) return;
            switch ((EVPSystemCommandIdentifier)command.Identifier.Id)
            {
                case EVPSystemCommandIdentifier.PrintReport:
                case EVPSystemCommandIdentifier.CreateReport:
                case EVPSystemCommandIdentifier.PrintSingleReport:
                case EVPSystemCommandIdentifier.PreviewReport:

                    #region InitializeActivParameters

                    // A parameter that is not an IVPReportExchangeInfo, including null, is
                    // replaced by a new exchange info. It is built from the manager and the
                    // current solution, either of which may be null.
                    IVPReportExchangeInfo param = parameter as IVPReportExchangeInfo ?? new VPReportExchangeInfo(CommandManager, CommandManager?.ModelViewManager?.ProjectManager?.ProjectSolution);
                    #endregion

                    #region StartSave

                    // Later steps work on the clone, so ActivParameters is set on the copy and the
                    // registered command stays unchanged.
                    var c = command.Clone(true);
                    if (c != null)
                    {
                        //1 Check if need to save project first
                        //2a if yes save
                        //2b report not automaticly saved (print, createReport) user must do it before (first time always)
                        if (c.Identifier.Id != (int) EVPSystemCommandIdentifier.PreviewReport &&
                            CommandManager?.ModelViewManager?.ProjectManager?.ProjectSolution?.ActiveProject?.HasChanges == true)
                        {
                            // first make a save
                            new VPSystemException(this, "::CommandExecuted",
                                VPGlobalLanguageManager.Instance.GetText(20501115 /* please make a save first*/, "@Bitte speichern Sie erst das Projekt!")
                                + '\n' + VPGlobalLanguageManager.Instance.GetText(20501116 /* after save finish call this function again*/, "@Führen Sie nach Beendigung des Speichervorgangs die Funktion erneut aus.")).ShowError();
                            // Nothing is forwarded; the user must save and then call the function
                            // again. HasChanges compared with true treats a null anywhere in the
                            // chain as no changes, so the command continues in that case.
                            return;
                        }
                        c.ActivParameters = param;
                        // The clone keeps the BusinessObject assigned at initialization. If any
                        // manager in the chain is null, nothing is dispatched.
                        CommandManager?.ModelViewManager?.ApplicationManager?.OnItemAction(c.BusinessObject, c);
                    }

                    #endregion StartSave
                    break;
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
