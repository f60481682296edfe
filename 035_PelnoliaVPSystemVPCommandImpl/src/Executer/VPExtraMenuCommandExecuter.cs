/*
 * Builds the Tools menu for one business item and answers for its entries by command id. The
 * constructor fills Commands once, in display order: the description file installs, the library
 * install, network device editing, a hidden consistency repair entry, application settings and, if
 * multi-project export is enabled at build time, an export entry, with main-menu separators
 * between the groups. CanExecuteCommand enables entries by id, some always and some only while a
 * project solution is open. ExecuteCommand hands each known id, with the command's bound item, to
 * the application manager. Ids this class does not know go to the base check in CanExecuteCommand
 * and are ignored by ExecuteCommand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPObjects;

namespace Pelnolia.VPSystem.VPCommandImpl.Executer
{
	/// <summary>
	/// Tools menu entries: device description and library installs, network device editing,
	/// consistency repair, application settings and, when enabled, multi-project export.
	/// </summary>
	public class VPExtraMenuCommandExecuter : VPSystemCommandExecuter
	{
        /// <summary>
        /// Hides the base member with "new"; a base-typed reference does not get this filtered
        /// list.
        /// </summary>
        public new IEnumerable<IVPCommand> MainMenuCommands
		{
			get
			{
                // Returns null rather than an empty sequence, so callers must check before
                // enumerating.
                if (Commands == null)
                    return null;

                // A lazy filter, evaluated again on each enumeration, so entries added after
                // construction still appear. Every entry built below is flagged for the main menu,
                // separators included, so today the filter keeps all of them.
                return Commands.Where(cmd => cmd.UiPlacement.IsMainMenu);
			}
		}

        public VPExtraMenuCommandExecuter(IVPCommandManager ownerManager, VPItem businessContext)
            : base(ownerManager)
		{
			// A null business item makes construction throw, so no executer exists without a
			// CommandContext.
			InitializeCommands(businessContext);
		}

        private void InitializeCommands(VPItem item)
		{
			this.CommandContext = item;
			if (CommandContext == null)
				throw new NullReferenceException("The creation of command context instance is failed!");

			// Caption and id mark these commands as the Tools group; the group name is the text of
			// the EXTRA enum member.
			this.CommandGroup.Title.CaptionId = VPLanguageID.ToolsMenuTitle;
            this.CommandGroup.Identifier.Id = (int)EVPCommandGroupIdentifier.EXTRA;
            this.CommandGroup.Identifier.Name = EVPCommandGroupIdentifier.EXTRA.ToString();
            
			// Common actions
			VPCommand cmd = new VPCommand(this)
			{
				Identifier =
						{   Name = "installNewGsdFile",
                            Id = (int)EVPSystemCommandIdentifier.InstallNewGsdFile },
				Title =
						{   CaptionId = VPLanguageID.GsdFileInstall,
							ImageId = VPImageID.CommandInstall },
                UiPlacement = { IsMainMenu = true },
				BusinessObject = item,
			};
			// The order of the Add calls is the order of the menu, so inserting an entry elsewhere
			// moves it on screen.
			this.Commands.Add(cmd);

            cmd = new VPCommand(this)
			{
				Identifier =
						{   Name = "installNewGsdmlFile",
                            Id = (int)EVPSystemCommandIdentifier.GsdmlFileInstall },
				Title =
						{   CaptionId = VPLanguageID.GsdmlFileInstall,
							ImageId = VPImageID.CommandInstall2 },
                UiPlacement = { IsMainMenu = true },
				BusinessObject = item,
			};
			this.Commands.Add(cmd);

            cmd = new VPCommand(this)
			{
				Identifier =
						{   Name = "installNewEsiFile",
                            Id = (int)EVPSystemCommandIdentifier.InstallNewEsiFile },
				Title =
						{   CaptionId = VPLanguageID.EtherCATDeviceFileInstall,
							ImageId = VPImageID.XmlFile },
                UiPlacement = { IsMainMenu = true },
				BusinessObject = item,
			};
			this.Commands.Add(cmd);
           
            

            // Separates the device description file installs from the library install that
            // follows.
            this.Commands.Add(new VPCommandSeparator() { UiPlacement = { IsMainMenu = true } });            

			VPCommand vpwzInstallCommand = new VPCommand(this)
			{
				Identifier = 
						{   Name = "installNewS7Library",
							Id = (int)EVPSystemCommandIdentifier.VpwzFileInstall },
				Title = 
						{   CaptionId = VPLanguageID.InstallVpwzFile,
							ImageId = VPImageID.VpwzFileInstall },
                UiPlacement = { IsMainMenu = true },
				BusinessObject = item,
			};
			this.Commands.Add(vpwzInstallCommand);
            this.Commands.Add(new VPCommandSeparator() { UiPlacement = { IsMainMenu = true } });

            // settings action
            cmd = new VPCommand(this)
			{
				Identifier = 
						{   Name = "editEthernetDevices",
							Id = (int)EVPSystemCommandIdentifier.ShowEditEhernetDevices },
				Title = 
						{   CaptionId = VPLanguageID.EditEthernetDevices,
							ImageId = VPImageID.DeviceProperties },
				
                UiPlacement = { IsMainMenu = true },
				BusinessObject = item,
			};
			// Enabled only while a project solution is open; see the ShowEditEhernetDevices case
			// in CanExecuteCommand.
			this.Commands.Add(cmd);
           


            // repair action
            cmd = new VPCommand(this)
			{
				Identifier = 
						{   Name = "openConsistencyRepairDialog",
							Id = (int)EVPSystemCommandIdentifier.ConsistencyCheck },
				Title = 
						{   CaptionId = VPLanguageID.ConsistencyCheckRepair,
							ImageId = VPImageID.Consistency },

                UiStates = {IsVisible = false},
                UiPlacement = { IsMainMenu = true },
				BusinessObject = item,
			};            
            // Added with IsVisible false. It stays in Commands and its id still passes through
            // CanExecuteCommand and ExecuteCommand.
            this.Commands.Add(cmd);

            this.Commands.Add(new VPCommandSeparator() { UiPlacement = { IsMainMenu = true } });

            // setting action            
			cmd = new VPCommand(this.CommandManager.ModelViewManager.ModelOwner)
			{
				Identifier = 
						{   Name = "applicationSettings",
							Id = (int)EVPSystemCommandIdentifier.Settings },
				Title = 
						{   CaptionId = VPLanguageID.ApplicationSettings,
							ImageId = VPImageID.Settings },
                UiPlacement = { IsMainMenu = true },
			};
			// This entry is built on the model owner of the view manager instead of this executer
			// and has no BusinessObject. Its Settings id is in neither switch below, so if it
			// reached this executer, CanExecuteCommand would defer to the base and ExecuteCommand
			// would do nothing.
			this.Commands.Add(cmd);

            
            // Read only once while building, so toggling the flag later does not add or remove the
            // entry.
            if (VPBindingManager.Instance.IsMultiProjektExportActive)
            {
                this.Commands.Add(new VPCommandSeparator() { UiPlacement = { IsMainMenu = true } });
                // Like the settings entry, this one is built on the model owner and carries no
                // business item. Its id is handled below, so if it reaches this executer it is
                // always enabled and is passed to the application manager.
                cmd = new VPCommand(this.CommandManager.ModelViewManager.ModelOwner)
                {
                    Identifier = 
						    {   
                                Name = "multiProjectExport",
							    Id = (int)EVPSystemCommandIdentifier.MultiExportProject 
                            },
				    Title = 
						    {   
                                CaptionId = VPLanguageID.MultiProjectExport,
							    ImageId = VPImageID.ProjectExport 
                            },
                    UiPlacement = { IsMainMenu = true }
			    };

			    this.Commands.Add(cmd);
            }

		}


		/// <summary>
		/// The installs and the export are always enabled. Editing network devices, consistency
		/// repair and the three language object actions need an open project solution.
		/// </summary>
		public override bool CanExecuteCommand(IVPCommand command, object parameter)
		{
            // Without a project manager every entry is disabled, including those that would
            // otherwise always return true.
            if (this.CommandManager?.ModelViewManager?.ProjectManager == null)
                return false;

			if (command != null)
			{
				// The cast accepts any int. An id outside the enum matches no case and goes on to
				// the base check.
				EVPSystemCommandIdentifier cmdId = (EVPSystemCommandIdentifier)command.Identifier.Id;
				switch (cmdId)
				{
                    case EVPSystemCommandIdentifier.VpwzFileInstall:
                        return true;
                    case EVPSystemCommandIdentifier.InstallNewGsdFile:
                    case EVPSystemCommandIdentifier.GsdmlFileInstall:
                    case EVPSystemCommandIdentifier.InstallNewEsiFile:
                        return true;
                    case EVPSystemCommandIdentifier.ShowEditEhernetDevices:
                        return this.CommandManager.ModelViewManager.ProjectManager.ProjectSolution != null;
                    case EVPSystemCommandIdentifier.ConsistencyCheck:
                        return this.CommandManager.ModelViewManager.ProjectManager.ProjectSolution != null;
                    // Matches the id just below GlobalLanguageLibrariesInstall and always disables
                    // it.
                    case EVPSystemCommandIdentifier.GlobalLanguageLibrariesInstall - 1: // HACK - removed enum in product version
                        return false;
                    // None of the entries built above carries these three language ids. They are
                    // still answered here and handled by ExecuteCommand.
                    case EVPSystemCommandIdentifier.AddLanguageDependentObject:
                        return this.CommandManager.ModelViewManager.ProjectManager.ProjectSolution != null;
                    case EVPSystemCommandIdentifier.RenameLanguageDependentObject:
                        return this.CommandManager.ModelViewManager.ProjectManager.ProjectSolution != null;
                    case EVPSystemCommandIdentifier.DeleteLanguageDependentObject:
                        return this.CommandManager.ModelViewManager.ProjectManager.ProjectSolution != null;
                    case EVPSystemCommandIdentifier.MultiExportProject:
                        return true;
                    default:
                        break;
                }
			}


			// Only unknown ids reach the base check; a null command also lands here.
			return base.CanExecuteCommand(command, parameter);
		}

		/// <summary>
		/// Does not call CanExecuteCommand first. An id that is disabled there, such as the one
		/// just below GlobalLanguageLibrariesInstall, is still passed on when executed directly.
		/// </summary>
		public override void ExecuteCommand(IVPCommand command, object parameter)
		{
			if (command != null)
			{
				EVPSystemCommandIdentifier cmdId = (EVPSystemCommandIdentifier)command.Identifier.Id;

				switch (cmdId)
				{
                    // The cases list the same ids that CanExecuteCommand handles, so adding an id
                    // to one switch usually means adding it to the other.
                    case EVPSystemCommandIdentifier.VpwzFileInstall:
                    case EVPSystemCommandIdentifier.InstallNewGsdFile:
                    case EVPSystemCommandIdentifier.GsdmlFileInstall:
                    case EVPSystemCommandIdentifier.InstallNewEsiFile:
                    case EVPSystemCommandIdentifier.ShowEditEhernetDevices:
                    case EVPSystemCommandIdentifier.GlobalLanguageLibrariesInstall - 1: // HACK - removed enum in product version
                    case EVPSystemCommandIdentifier.AddLanguageDependentObject:
                    case EVPSystemCommandIdentifier.RenameLanguageDependentObject:
                    case EVPSystemCommandIdentifier.DeleteLanguageDependentObject:
                    case EVPSystemCommandIdentifier.ConsistencyCheck:
                    case EVPSystemCommandIdentifier.MultiExportProject:
                        // Every handled id shares one path: the application manager decides the
                        // action from the command itself. Other ids are ignored silently.
                        this.CommandManager.ModelViewManager?.ApplicationManager.OnItemAction(command.BusinessObject, command);
                        return;
				}
			}
		}

		

		/// <summary>
		/// Releases nothing; the commands and the business item are left as they are.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
