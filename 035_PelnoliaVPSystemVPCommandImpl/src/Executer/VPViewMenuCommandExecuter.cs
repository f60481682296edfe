/*
 * Builds the View group of the main menu: checkable commands that show the project solution, main
 * catalog, search and replace, properties, typed representation and CPU control panel, split into
 * blocks by separators. Each command has a global Ctrl or Ctrl+Shift shortcut. Unlike the File
 * group, every command here is created with the childExecuter passed to the constructor, so that
 * executer runs them. This class builds the commands and groups them under the VIEW identifier.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Pelnolia.VPSystem.VPCommandImpl.Commands;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPObjects;

namespace Pelnolia.VPSystem.VPCommandImpl.Executer
{
    /// <summary>
    /// command executer that is responsbile for execution of commands of the group view commands of application main menu
    /// </summary>
    public class VPViewMenuCommandExecuter : VPSystemCommandExecuter
    {
        /// <summary>
        /// Same filter as the File group: null when Commands is null, otherwise a deferred query
        /// over the main-menu entries, separators included.
        /// </summary>
        public IEnumerable<IVPCommand> MainMenuCommands
        {
            get
            {
                if (Commands == null)
                    return null;

                return Commands.Where(cmd => cmd.UiPlacement.IsMainMenu);
            }
        }

        /// <summary>
        /// childExecuter becomes the executer of every checkable command. The business context only
        /// becomes CommandContext and, unlike the File group, is not attached to the commands as a
        /// BusinessObject.
        /// </summary>
        public VPViewMenuCommandExecuter(IVPCommandManager ownerManager, VPItem businessContext, IVPCommandExecuter childExecuter)
            : base(ownerManager)
        {
            InitializeCommands(businessContext, childExecuter);
        }

        private void InitializeCommands(VPItem item, IVPCommandExecuter childExecuter)
        {
            // Throws when CommandContext reads back null, so construction stops before any command
            // is built.
            CommandContext = item;
            if (CommandContext == null)
                throw new System.NullReferenceException("The creation of command context instance is failed!");

            // Caption, id and name mark this group as VIEW; the caption is a text id looked up
            // later.
            CommandGroup.Title.CaptionId = 100000014;
            CommandGroup.Identifier.Id = (int)EVPCommandGroupIdentifier.VIEW;
            CommandGroup.Identifier.Name = EVPCommandGroupIdentifier.VIEW.ToString();

            // Name and Id come from the same enum member, so the two always agree. It starts
            // checked, as does every command here except the CPU control panel.
            VPCheckableCommand showProject = new VPCheckableCommand(childExecuter)
            {
                Identifier = { Name = EVPSystemCommandIdentifier.ProjectSolution.ToString(),  Id = (int)EVPSystemCommandIdentifier.ProjectSolution },
                Title = { ImageId = 3093, CaptionId = 100001004 },
                UiPlacement = { IsMainMenu = true, IsMainQuickCommand = true },
                IsChecked = true
            };
            showProject.InputBinding = new VPCommandKeyBinding(showProject) { InputGesture = new KeyGesture(Key.P, ModifierKeys.Control | ModifierKeys.Shift, VPGlobalLanguageManager.Instance.GetText(13000010)), InputGestureTextId = 13000010, IsGlobalKeyBinding = true };
            CommandGroup.Commands.Add(showProject);

            VPCheckableCommand showMainCatalog = new VPCheckableCommand(childExecuter)
            {
                Identifier = { Name = EVPSystemCommandIdentifier.MainCatalog.ToString(), Id = (int)EVPSystemCommandIdentifier.MainCatalog },
                Title = { ImageId = 3253, CaptionId = 100001005 },
                UiPlacement = { IsMainMenu = true, IsMainQuickCommand = true },
                IsChecked = true
            };
            showMainCatalog.InputBinding = new VPCommandKeyBinding(showMainCatalog) { InputGesture = new KeyGesture(Key.C, ModifierKeys.Control | ModifierKeys.Shift, VPGlobalLanguageManager.Instance.GetText(13000013)), InputGestureTextId = 13000013, IsGlobalKeyBinding = true };
            CommandGroup.Commands.Add(showMainCatalog);

            CommandGroup.Commands.Add(new VPCommandSeparator { UiPlacement = { IsMainMenu = true } });

            // Search uses plain Ctrl+F without Shift, and only the main-menu placement, so it is
            // not a quick command.
            VPCheckableCommand showSearch = new VPCheckableCommand(childExecuter)
            {
                Identifier = { Name = EVPSystemCommandIdentifier.SearchAndReplace.ToString(), Id = (int)EVPSystemCommandIdentifier.SearchAndReplace },
                Title = { ImageId = 10048, CaptionId = 100001007 },
                UiPlacement = { IsMainMenu = true },
                IsChecked = true
            };
            showSearch.InputBinding = new VPCommandKeyBinding(showSearch) { InputGesture = new KeyGesture(Key.F, ModifierKeys.Control, VPGlobalLanguageManager.Instance.GetText(13000052)), InputGestureTextId = 13000052, IsGlobalKeyBinding = true };
            CommandGroup.Commands.Add(showSearch);

            CommandGroup.Commands.Add(new VPCommandSeparator { UiPlacement = { IsMainMenu = true } });

            // Properties and the typed representation use the same image id but have their own
            // captions and shortcuts: Ctrl+Shift+M and Ctrl+Shift+T.
            VPCheckableCommand showProperties = new VPCheckableCommand(childExecuter)
            {
                Identifier = { Name = EVPSystemCommandIdentifier.ShowSvgProperties.ToString(), Id = (int)EVPSystemCommandIdentifier.ShowSvgProperties },
                Title = { ImageId = 3250, CaptionId = 100000042 },
                UiPlacement = { IsMainMenu = true },
                IsChecked = true
            };
            showProperties.InputBinding = new VPCommandKeyBinding(showProperties) { InputGesture = new KeyGesture(Key.M, ModifierKeys.Control | ModifierKeys.Shift, VPGlobalLanguageManager.Instance.GetText(13000018)), InputGestureTextId = 13000018, IsGlobalKeyBinding = true };
            CommandGroup.Commands.Add(showProperties);

            VPCheckableCommand showHmiTypedRepresentation = new VPCheckableCommand(childExecuter)
            {
                Identifier = { Name = EVPSystemCommandIdentifier.HmiTypedRepresentation.ToString(), Id = (int)EVPSystemCommandIdentifier.HmiTypedRepresentation },
                Title = { ImageId = 3250, CaptionId = 100300000 },
                UiPlacement = { IsMainMenu = true },
                IsChecked = true
            };
            showHmiTypedRepresentation.InputBinding = new VPCommandKeyBinding(showHmiTypedRepresentation) { InputGesture = new KeyGesture(Key.T, ModifierKeys.Control | ModifierKeys.Shift, VPGlobalLanguageManager.Instance.GetText(13000040)), InputGestureTextId = 13000040, IsGlobalKeyBinding = true };
            CommandGroup.Commands.Add(showHmiTypedRepresentation);

            CommandGroup.Commands.Add(new VPCommandSeparator { UiPlacement = { IsMainMenu = true } });

            // Starts unchecked, the only command in this group to do so, and is also placed among
            // the quick commands.
            VPCheckableCommand showCpuPanelOpen = new VPCheckableCommand(childExecuter)
            {
                Identifier = { Name = EVPSystemCommandIdentifier.ShowCpuControlPanel.ToString(), Id = (int)EVPSystemCommandIdentifier.ShowCpuControlPanel },
                Title = { ImageId = 4022, CaptionId = 100032352 },
                UiPlacement = { IsMainMenu = true, IsMainQuickCommand = true },
                IsChecked = false
            };
            showCpuPanelOpen.InputBinding = new VPCommandKeyBinding(showCpuPanelOpen) { InputGesture = new KeyGesture(Key.U, ModifierKeys.Control | ModifierKeys.Shift, VPGlobalLanguageManager.Instance.GetText(13000019)), InputGestureTextId = 13000019, IsGlobalKeyBinding = true };
            CommandGroup.Commands.Add(showCpuPanelOpen);

            CommandGroup.Commands.Add(new VPCommandSeparator { UiPlacement = { IsMainMenu = true } });
        }
        #region Public methods

        /// <summary>
        /// The checkable commands are bound to childExecuter, so execution is not expected to reach
        /// this executer. If it does, VPDebugProvider.Fail reports it and nothing is executed.
        /// </summary>
        public override void ExecuteCommand(IVPCommand command, object parameter)
        {
            VPDebugProvider.Fail("wrong command executed handler");
        }

        public void Dispose()
        {
        }
        #endregion
    }
}
