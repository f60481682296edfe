/*
 * Builds the File group of the main menu and decides when its entries are enabled and what they
 * do. The constructor fills CommandGroup with project commands (new, open, close, save, save as,
 * delete, import), separators, a hidden REPORTING anchor, a recent-projects group and an
 * application close command, each command bound to a global keyboard shortcut. Every VPCommand
 * here is created with this executer, so the command manager calls back into CanExecuteCommand and
 * ExecuteCommand. Those two switch on the command's identifier and reach the project and
 * application managers through CommandManager.ModelViewManager. InsertExecuterCommands lets
 * another executer's main-menu commands be spliced in at a named position.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPObjects;

namespace Pelnolia.VPSystem.VPCommandImpl.Executer
{
    /// <summary>
    /// command executer that is responsbile for execution of commands of the group file commands of application main menu
    /// </summary>
    public class VPFileMenuCommandExecuter : VPSystemCommandExecuter
    {
        /// <summary>
        /// Main-menu entries of this group, separators included. Returns null when Commands is
        /// null; otherwise it is a deferred Where query, so commands inserted later by
        /// InsertExecuterCommands appear the next time it is enumerated.
        /// </summary>
        public IEnumerable<IVPCommand> MainMenuCommands
        {
            get
            {
                if (Commands == null)
                    return null;

                return this.Commands.Where(cmd => cmd.UiPlacement.IsMainMenu);
            }
        }

        /// <summary>
        /// The business context becomes CommandContext and the BusinessObject of each project
        /// command; construction throws if CommandContext is null after it is assigned.
        /// </summary>
        public VPFileMenuCommandExecuter(IVPCommandManager ownerManager, VPItem businessContext)
            : base(ownerManager)
        {
            InitializeCommands(businessContext);
        }

        private void InitializeCommands(VPItem item)
        {
            CommandContext = item;
            if (CommandContext == null)
                throw new System.NullReferenceException("The creation of command context instance is failed!");

            // Caption, id and name mark this group as FILE; the caption is looked up by its text
            // id rather than stored as text.
            CommandGroup.Title.CaptionId = 100000002;
            CommandGroup.Identifier.Id = (int)EVPCommandGroupIdentifier.FILE;
            CommandGroup.Identifier.Name = EVPCommandGroupIdentifier.FILE.ToString();

            //use this executer as command executer to execute commands automatically
            var newProjectCommand = new VPCommand(this)
            {
                Identifier = { Name = "newProject", Id = (int)EVPSystemCommandIdentifier.New },
                Title = { ImageId = 3211, CaptionId = 100000003 },
                UiPlacement = { IsMainQuickCommand = true, IsMainMenu = true },
                BusinessObject = item
            };
            // The shortcut label is read from the language manager when the command is built, and
            // the same text id is kept in InputGestureTextId next to the gesture.
            newProjectCommand.InputBinding = new VPCommandKeyBinding(newProjectCommand) { InputGesture = new KeyGesture(Key.N, ModifierKeys.Control, VPGlobalLanguageManager.Instance.GetText(13000001)), InputGestureTextId = 13000001, IsGlobalKeyBinding = true };
            CommandGroup.Commands.Add(newProjectCommand);
            // Separators set IsMainMenu so that MainMenuCommands keeps them in place between the
            // command blocks.
            CommandGroup.Commands.Add(new VPCommandSeparator { UiPlacement = { IsMainMenu = true } });

            var openProjectCommand = new VPCommand(this)
            {
                Identifier = { Name = "openProject", Id = (int)EVPSystemCommandIdentifier.Open },
                Title = { ImageId = 3207, CaptionId = 100000004 },
                UiPlacement = { IsMainQuickCommand = true, IsMainMenu = true },
                BusinessObject = item
            };
            openProjectCommand.InputBinding = new VPCommandKeyBinding(openProjectCommand) { InputGesture = new KeyGesture(Key.O, ModifierKeys.Control, VPGlobalLanguageManager.Instance.GetText(13000002)), InputGestureTextId = 13000002, IsGlobalKeyBinding = true };
            CommandGroup.Commands.Add(openProjectCommand);

            var closeProjectCommand = new VPCommand(this)
            {
                Identifier = { Name = "closeProject", Id = (int)EVPSystemCommandIdentifier.CloseProject },
                Title = { ImageId = 3203, CaptionId = 100000028 },
                UiPlacement = { IsMainMenu = true, IsMainQuickCommand = false },
                BusinessObject = item
            };
            closeProjectCommand.InputBinding = new VPCommandKeyBinding(closeProjectCommand) { InputGesture = new KeyGesture(Key.W, ModifierKeys.Control, VPGlobalLanguageManager.Instance.GetText(13000003)), InputGestureTextId = 13000003, IsGlobalKeyBinding = true };
            CommandGroup.Commands.Add(closeProjectCommand);

            CommandGroup.Commands.Add(new VPCommandSeparator { UiPlacement = { IsMainMenu = true } });

            var saveProjectCommand = new VPCommand(this)
            {
                Identifier = { Name = "saveProject", Id = (int)EVPSystemCommandIdentifier.Save },
                Title = { ImageId = 3230, CaptionId = 100000005 },
                UiPlacement = { IsMainMenu = true, IsMainQuickCommand = true },
                BusinessObject = item
            };
            saveProjectCommand.InputBinding = new VPCommandKeyBinding(saveProjectCommand) { InputGesture = new KeyGesture(Key.S, ModifierKeys.Control, VPGlobalLanguageManager.Instance.GetText(13000005)), InputGestureTextId = 13000005, IsGlobalKeyBinding = true };
            CommandGroup.Commands.Add(saveProjectCommand);

            var saveAsProjectCommand = new VPCommand(this)
            {
                Identifier = { Name = "saveAsProject", Id = (int)EVPSystemCommandIdentifier.SaveAs },
                Title = { ImageId = 3232, CaptionId = 100000007 },
                UiPlacement = { IsMainMenu = true, IsMainQuickCommand = false },
                BusinessObject = item
            };
            // Save As differs from Save only by the extra Alt modifier: Ctrl+Alt+S against Ctrl+S.
            saveAsProjectCommand.InputBinding = new VPCommandKeyBinding(saveAsProjectCommand) { InputGesture = new KeyGesture(Key.S, ModifierKeys.Alt | ModifierKeys.Control, VPGlobalLanguageManager.Instance.GetText(13000006)), InputGestureTextId = 13000006, IsGlobalKeyBinding = true };
            CommandGroup.Commands.Add(saveAsProjectCommand);

            CommandGroup.Commands.Add(new VPCommandSeparator { UiPlacement = { IsMainMenu = true } });

            var deleteProjectCommand = new VPCommand(this)
            {
                Identifier = { Name = "deleteProject", Id = (int)EVPSystemCommandIdentifier.DeleteProject },
                Title = { ImageId = 3205, CaptionId = 100000029 },
                UiPlacement = { IsMainMenu = true, IsMainQuickCommand = false },
                BusinessObject = item
            };
            deleteProjectCommand.InputBinding = new VPCommandKeyBinding(deleteProjectCommand) { InputGesture = new KeyGesture(Key.L, ModifierKeys.Control, VPGlobalLanguageManager.Instance.GetText(13000034)), InputGestureTextId = 13000034, IsGlobalKeyBinding = true };
            CommandGroup.Commands.Add(deleteProjectCommand);

            CommandGroup.Commands.Add(new VPCommandSeparator { UiPlacement = { IsMainMenu = true } });

            var importProjectCommand = new VPCommand(this)
            {
                Identifier = { Name = "importProject", Id = (int)EVPSystemCommandIdentifier.ImportProject },
                Title = { ImageId = 5065, CaptionId = 100000039 },
                UiPlacement = { IsMainMenu = true, IsMainQuickCommand = false },
                BusinessObject = item
            };
            importProjectCommand.InputBinding = new VPCommandKeyBinding(importProjectCommand) { InputGesture = new KeyGesture(Key.F12, ModifierKeys.Control, VPGlobalLanguageManager.Instance.GetText(13000008)), InputGestureTextId = 13000008, IsGlobalKeyBinding = true };
            CommandGroup.Commands.Add(importProjectCommand);

            // Hidden separator whose Name and Parameter are both REPORTING. Unlike the other
            // separators it sets no main-menu placement; it marks a position that
            // InsertExecuterCommands can find through either field.
            CommandGroup.Commands.Add(new VPCommandSeparator { Identifier = { Name = "REPORTING" }, UiStates = { IsVisible = false}, Parameter = "REPORTING" });

            CommandGroup.Commands.Add(new VPCommandSeparator { UiPlacement = { IsMainMenu = true } });
            // The recent-projects list is built from the project manager reached through
            // CommandManager, so CommandManager and its ModelViewManager must already be set when
            // the constructor runs.
            CommandGroup.Commands.Add(new VPRecentProjectsCommandGroup(CommandManager.ModelViewManager.ProjectManager, false) { UiPlacement = { IsMainMenu = true } });
            CommandGroup.Commands.Add(new VPCommandSeparator { UiPlacement = { IsMainMenu = true } });

            // Application close gets no BusinessObject; its ExecuteCommand branch does not use
            // one.
            var closeCommand = new VPCommand(this)
            {
                Identifier = { Name = "close", Id = (int)EVPSystemCommandIdentifier.Close },
                Title = { ImageId = 3238, CaptionId = 100000006 },
                UiPlacement = { IsMainMenu = true, IsMainQuickCommand = false }
            };
            closeCommand.InputBinding = new VPCommandKeyBinding(closeCommand) { InputGesture = new KeyGesture(Key.F4, ModifierKeys.Alt, VPGlobalLanguageManager.Instance.GetText(13000004)), InputGestureTextId = 13000004, IsGlobalKeyBinding = true };
            CommandGroup.Commands.Add(closeCommand);

        }
        /// <summary>
        /// Creates a T that shares this command manager and inserts T's main-menu commands just
        /// before the first command whose Parameter or Identifier.Name equals
        /// afterCommandParameter. The new executer is returned so the caller can keep it.
        /// </summary>
        internal T InsertExecuterCommands<T>(string afterCommandParameter) where T : IVPSystemCommandExecuter, new()
        {
            var result = new T { CommandManager = this.CommandManager };
            var findCommand = Commands.FirstOrDefault(cmd => cmd.Parameter == afterCommandParameter || cmd.Identifier.Name == afterCommandParameter);
            int index = Commands.IndexOf(findCommand);

            // Inserting in reverse at one fixed index keeps the original order. Example: with [A,
            // REPORTING, B] and T's entries [X, Y], Y goes in at index 1, then X at index 1,
            // giving [A, X, Y, REPORTING, B].
            foreach (var command in result.Commands.Where(cmd => cmd.UiPlacement.IsMainMenu).Reverse())
                Commands.Insert(index, command);

            return result;
        }

        #region Public methods
        /// <summary>
        /// Enables the commands of this group from the current project state; a null command and
        /// unlisted identifiers are left to the base executer.
        /// </summary>
        public override bool CanExecuteCommand(IVPCommand command, object parameter)
        {
            if (command != null)
            {
                // This check comes before the switch, so every non-null command, listed or not, is
                // disabled while ModelViewManager or its ProjectManager is null.
                if (CommandManager.ModelViewManager?.ProjectManager == null)
                    return false;
                var commandType = (EVPSystemCommandIdentifier)command.Identifier.Id;
                switch (commandType)
                {
                    // New, open, delete and import only need the project manager, so they stay
                    // enabled with no solution loaded.
                    case EVPSystemCommandIdentifier.New:
                    case EVPSystemCommandIdentifier.Open:
                    case EVPSystemCommandIdentifier.DeleteProject:
                    case EVPSystemCommandIdentifier.ImportProject:
                        return true;
                    case EVPSystemCommandIdentifier.CloseProject:
                    case EVPSystemCommandIdentifier.Save:
                        // Close project and save need a loaded ProjectSolution.
                        return CommandManager.ModelViewManager.ProjectManager.ProjectSolution != null;
                    case EVPSystemCommandIdentifier.Close:
                        return CanCloseApplication();
                    case EVPSystemCommandIdentifier.SaveAs:
                    case EVPSystemCommandIdentifier.ExportProject:
                        return CommandManager.ModelViewManager.ProjectManager.ProjectSolution != null;
                }
            }
            // Reached for a null command or an identifier the switch does not list.
            return base.CanExecuteCommand(command, parameter);
        }
        /// <summary>
        /// Allows closing the application only when exactly one ordinary window is visible. Visible
        /// windows whose type name contains AdornerLayerWindow, or whose full type name contains a
        /// particular vendor prefix, are not counted. Example: main window plus one adorner window
        /// gives 2 - 1 - 0 = 1, so true; with a dialog also open it is 3 - 1 - 0 = 2, so false.
        /// </summary>
        private bool CanCloseApplication()
        {
            // Without a running WPF Application there are no windows to count, and closing is
            // refused.
            if (Application.Current == null)
                return false;
            var allVisibleWindowsCount = Application.Current.Windows.OfType<Window>().Count(x => x.IsVisible);
            var adornerWindowsCount = Application.Current.Windows.OfType<Window>().Where(window => window.GetType().Name.Contains("AdornerLayerWindow")).Count(x => x.IsVisible);
            var wallWindowCount = Application.Current.Windows.OfType<Window>().Where(window => window.GetType().ToString().Contains("ActiproSoftware")).Count(x => x.IsVisible);
            return (allVisibleWindowsCount - adornerWindowsCount - wallWindowCount) == 1;
        }
        /// <summary>
        /// Carries out a command of this group; identifiers outside the switch and a null command
        /// do nothing.
        /// </summary>
        public override void ExecuteCommand(IVPCommand command, object parameter)
        {
            if (command != null)
            {
                var commandType = (EVPSystemCommandIdentifier)command.Identifier.Id;
                switch (commandType)
                {
                    case EVPSystemCommandIdentifier.CreateProject:
                    case EVPSystemCommandIdentifier.ExportProject:
                    case EVPSystemCommandIdentifier.New:
                    case EVPSystemCommandIdentifier.Open:
                    case EVPSystemCommandIdentifier.SaveAs:
                    case EVPSystemCommandIdentifier.DeleteProject:
                    case EVPSystemCommandIdentifier.ImportProject:
                    {
                        // These commands are handed on, with the command and its BusinessObject,
                        // to the application manager's OnItemAction, which decides the actual
                        // action; the call is skipped when ModelViewManager is null.
                        CommandManager.ModelViewManager?.ApplicationManager.OnItemAction(command.BusinessObject, command);
                        break;
                    }
                    case EVPSystemCommandIdentifier.Save:
                    {
                        // Save writes the current solution through the project manager directly,
                        // without going through OnItemAction.
                        CommandManager.ModelViewManager?.ProjectManager.SaveSolution();
                        break;
                    }
                    case EVPSystemCommandIdentifier.Close:
                    {
                        CommandManager.ModelViewManager?.ModelOwner.CloseApplication();
                        break;
                    }
                    case EVPSystemCommandIdentifier.CloseProject:
                    {
                        var projectManager = CommandManager.ModelViewManager?.ProjectManager;
                        if (projectManager != null)
                        {
                            // The option setting is written with the open solution's DataGuid and
                            // true before CloseProject(true) runs.
                            VPFileManager.Instance.ApplicationOptionSettingWrite(projectManager.ProjectSolution.ItemData.DataGuid, true);
                            projectManager.CloseProject(true);
                        }
                    }
                    break;
                    default:
                        break;
                }
            }
        }

        public void Dispose()
        {
        }
        #endregion
    }
}
