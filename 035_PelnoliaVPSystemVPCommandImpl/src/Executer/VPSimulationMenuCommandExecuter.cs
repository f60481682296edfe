/*
 * Builds the simulation menu group and serves as the command handler for each of its entries. On
 * construction it stores the item as the command context, labels the group, and adds start, stop,
 * a separator and a settings command, each wired back to this executer's CanExecuteCommand and
 * ExecuteCommand. Whether a command is enabled is read from the PLC simulation engine, reached
 * through the command manager's model view manager. Start and stop call that engine directly,
 * while settings is forwarded to the application manager as an item action. Only the settings
 * command gets a keyboard binding.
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
	public class VPSimulationMenuCommandExecuter : VPSystemCommandExecuter
	{
        /// <summary>
        /// Declared with new, so it hides the base member: callers holding a base-class reference
        /// get the base version instead. This one keeps entries whose placement flags the main
        /// menu, and every entry built below, including the separator, sets that flag.
        /// </summary>
        public new IEnumerable<IVPCommand> MainMenuCommands
		{
			get
			{
                if (Commands == null)
                    return null;

                // Where is evaluated lazily, so the filter runs again on each enumeration and sees
                // the current contents of Commands.
                return Commands.Where(cmd => cmd.UiPlacement.IsMainMenu);
			}
		}

        public VPSimulationMenuCommandExecuter(IVPCommandManager ownerManager, VPItem businessContext)
            : base(ownerManager)
		{
			InitializeCommands(businessContext);
		}

        private void InitializeCommands(VPItem item)
		{
			this.CommandContext = item;
			// A null item throws here, before the group is labeled or any command is added.
			if (CommandContext == null)
				throw new NullReferenceException("The creation of command context instance is failed!");

			this.CommandGroup.Title.CaptionId = VPLanguageID.SimulationMenuTitle;
            this.CommandGroup.Identifier.Id = (int)EVPCommandGroupIdentifier.SIMULATION;
            this.CommandGroup.Identifier.Name = EVPCommandGroupIdentifier.SIMULATION.ToString();

            // Each command passes this executer's own handlers as delegates and also sets
            // CommandExecuter to this, so both routes dispatch by the identifier id in the
            // switches below.
            this.Commands.Add(new VPCommand(ExecuteCommand, CanExecuteCommand)
            {
                Identifier = 
                        {   Name = "startPlcSimulation",
                            Id = (int)EVPSystemCommandIdentifier.StartPlcSimulation },
                Title = 
                        {   CaptionId = VPLanguageID.StartPlcSimulation,
                            ImageId = VPImageID.SimulationStart },
                UiPlacement = new VPCommandUiPlacement { IsMainMenu = true },
                BusinessObject = item,
                CommandExecuter = this,
            });

            this.Commands.Add(new VPCommand(ExecuteCommand, CanExecuteCommand)
            {
                Identifier = 
                        {   Name = "stopPlcSimulation",
                            Id = (int)EVPSystemCommandIdentifier.StopPlcSimulation },
                Title = 
                        {   CaptionId = VPLanguageID.StopPlcSimulation,
                            ImageId = VPImageID.SimulationStop },
                UiPlacement = new VPCommandUiPlacement { IsMainMenu = true },
                BusinessObject = item,
                CommandExecuter = this,
            });


            this.Commands.Add(new VPCommandSeparator() { UiPlacement = { IsMainMenu = true } });

            // Held in a local rather than added inline, because the key binding built next needs a
            // reference to this same command.
            VPCommand settingsCommand = new VPCommand(ExecuteCommand, CanExecuteCommand)
            {
                Identifier = 
                        {   Name = "plcSimulationSettings",
                            Id = (int)EVPSystemCommandIdentifier.PlcSimulationSettings },
                Title = 
                        {   CaptionId = VPLanguageID.SimulationSettings,
                            ImageId = VPImageID.SimulationSettings },
                UiPlacement = new VPCommandUiPlacement { IsMainMenu = true },
                BusinessObject = item,
                CommandExecuter = this,
            };

            //Add input binding keys and activate command binding
            settingsCommand.InputBinding = new VPCommandKeyBinding(settingsCommand)
            {
                InputGesture = new KeyGesture(Key.I, ModifierKeys.Alt, VPGlobalLanguageManager.Instance.GetText(VPLanguageID.PlcSimulationSettingsInputGesture)),
                InputGestureTextId = VPLanguageID.PlcSimulationSettingsInputGesture,
                IsGlobalKeyBinding = true
            };
            

            this.Commands.Add(settingsCommand);
		}


		public override bool CanExecuteCommand(IVPCommand command, object parameter)
		{
			if (command != null)
			{
				// Only the three simulation ids are answered here; any other id falls out of the
				// switch to the base implementation.
				EVPSystemCommandIdentifier cmdId = (EVPSystemCommandIdentifier)command.Identifier.Id;
                switch (cmdId)
                {
                    case EVPSystemCommandIdentifier.PlcSimulationSettings:
                        // The null-conditional chain together with ?? false means a missing model
                        // view manager or engine disables the command rather than throwing.
                        return CommandManager.ModelViewManager?.PlcSimulationEngine?.CanSettingEngine ?? false;
                    case EVPSystemCommandIdentifier.StopPlcSimulation:
                        return CommandManager.ModelViewManager?.PlcSimulationEngine?.CanStopEngine ?? false;
                    case EVPSystemCommandIdentifier.StartPlcSimulation:
                        return CommandManager.ModelViewManager?.PlcSimulationEngine?.CanStartEngine ?? false;
                    default:
                        break;
                }
			}


			// Also reached when command is null, so the base class decides in both that case and
			// the unknown-id case.
			return base.CanExecuteCommand(command, parameter);
		}

		public override void ExecuteCommand(IVPCommand command, object parameter)
		{
			if (command != null)
			{
				EVPSystemCommandIdentifier cmdId = (EVPSystemCommandIdentifier)command.Identifier.Id;
				switch (cmdId)
				{
                    case EVPSystemCommandIdentifier.PlcSimulationSettings:
                        // Settings is not handled by the engine. The command and its business
                        // object, which is the context item, go to the application manager's
                        // OnItemAction.
                        this.CommandManager?.ModelViewManager?.ApplicationManager.OnItemAction(command.BusinessObject, command);
                        break;
					case EVPSystemCommandIdentifier.StopPlcSimulation:
                        // Stop and start are only offered when the engine's CanStopEngine or
                        // CanStartEngine flag allowed them in CanExecuteCommand.
                        this.CommandManager?.ModelViewManager?.PlcSimulationEngine.StopPlcSimulationEngine();
						break;
					case EVPSystemCommandIdentifier.StartPlcSimulation:
                        this.CommandManager?.ModelViewManager?.PlcSimulationEngine.StartPlcSimulationEngine();
						break;
				}
			}
		}

		

		public void Dispose()
		{
		}
	}
}
