/*
 * Gives a VPElement a command list built on first use and hands command checks and runs on to a
 * provider. Commands and InitializeCommands both ask the command factory, reached through
 * VPBindingManager.Instance, for this element's commands and cache the result in CommandList.
 * CanExecuteCommand and ExecuteCommand call CommandProvider directly, so a derived class must set
 * it before they are used. Disposal clears the list, disposes the provider and then runs the base
 * disposal.
 */
namespace Pelnolia.VPSystem.VPObjects.VPElements
{
    using System.Linq;
    using Pelnolia.VPSystem.VPManagement;
    using Pelnolia.VPSystem.VPManagement.CommandManagement;
    using Pelnolia.VPSystem.VPObjects.VPData;
    using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

    public class VPElementCommandExecution
        : VPElement
        , IVPCommandExecuter
    {
        protected VPCommands CommandList;

        public IVPCommandExecuteProvider CommandProvider { get; protected set; }

        protected VPElementCommandExecution(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject) 
            : base(owner, data, ownerProject)
        {
        }

        protected bool InitializeCommands()
        {
            // True when the list already exists; otherwise the factory is called, and a null
            // result leaves CommandList null so a later call tries again.
            return (CommandList != null) 
                || (CommandList = VPBindingManager.Instance.ModelViewManager.CommandManager.Factory.GenerateCommands(this)) != null;
        }

        #region IVPCommandsProvider

        /// <summary>
        /// Null when there are no commands or none has an identifier marked as the main command.
        /// </summary>
        public virtual IVPCommand MainCommand => 
            Commands?.FirstOrDefault(cmd => cmd.Identifier.IsMainCommand);

        public virtual IVPCommands Commands =>
            CommandList ?? (CommandList = VPBindingManager.Instance.ModelViewManager.CommandManager.Factory.GenerateCommands(this));

        #endregion

        #region IVPCommandExecuteProvider

        public virtual bool CanExecuteCommand(IVPCommand command, object parameter)
        {
            return CommandProvider.CanExecuteCommand(command, parameter);
        }

        public virtual void ExecuteCommand(IVPCommand command, object parameter)
        {
            CommandProvider.ExecuteCommand(command, parameter);
        }

        #endregion

        protected override void OnDispose()
        {
            try
            {
                CommandList?.Clear();
                CommandProvider?.Dispose();
            }
            finally
            {
                // In finally so the base disposal still runs if clearing or disposing throws.
                base.OnDispose();
            }
        }
    }
}
