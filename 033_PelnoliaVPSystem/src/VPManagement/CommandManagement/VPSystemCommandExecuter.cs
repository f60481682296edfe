using System;
using System.Linq;
using Pelnolia.VPSystem.VPObjects;

namespace Pelnolia.VPSystem.VPManagement.CommandManagement
{
    /// <summary>
    /// System wide command executor which is the base class for all local command executors.
    /// </summary>
    public abstract class VPSystemCommandExecuter : IVPSystemCommandExecuter
    {

        /// <summary>
        /// The command manager.
        /// </summary>
        protected IVPCommandManager CommandManager { get; private set; }

        /// <summary>
        /// Ctor of class VPSystemCommandExecuter.
        /// </summary>
        /// <param name="ownerManager">The owner command manager.</param>
        protected VPSystemCommandExecuter(IVPCommandManager ownerManager)
        {
            // Every executor starts with its own empty command group. Subclasses that override
            // CommandGroup still get this assignment in the base property's backing field.
            CommandGroup = new VPCommandGroup();
            this.CommandManager = ownerManager;
        }

        /// <summary>
        /// Property get: Returns the command context whereat the command is performed.
        /// </summary>
        public VPItem CommandContext { get; protected set; }

        /// <summary>
        /// The main command of the command executor.
        /// </summary>
        public virtual IVPCommand MainCommand
        {
            // Returns null when there is no group or no command is flagged as the main command.
            get { return Commands?.FirstOrDefault(cmd => cmd.Identifier.IsMainCommand); }
        }

        /// <summary>
        /// The complete collection of commands. The main command as well as all sub commands.
        /// </summary>
        public IVPCommands Commands
        {
            get { return CommandGroup?.Commands; }
        }

        /// <summary>
        /// The command group which holds all commands for this command manager.
        /// </summary>
        protected virtual IVPCommandGroup CommandGroup { get; }


        #region IVPCommandManager Member

        /// <summary>
        /// Explicit implementation lets callers that hold the interface replace the owner manager,
        /// while the protected property stays private-set for subclasses.
        /// </summary>
        IVPCommandManager IVPSystemCommandExecuter.CommandManager
        {
            get => CommandManager;
            set => CommandManager = value;
        }

        IVPCommandGroup IVPSystemCommandExecuter.CommandGroup => CommandGroup;

        #endregion

        /// <summary>
        /// Returns true if the command should be executed. 
        /// Returns false by default.
        /// </summary>
        /// <returns></returns>
        public virtual bool CanExecuteCommand(IVPCommand command, object parameter)
        {
            // Executors opt in: a command is never executable unless a subclass overrides this.
            return false;
        }

        /// <summary>
        /// Executes the specified command with the specified parameters.
        /// </summary>
        /// <param name="command"></param>
        /// <param name="parameter"></param>
        public abstract void ExecuteCommand(IVPCommand command, object parameter);

        /// <summary>
        /// Disposed flag.
        /// </summary>
        protected bool Disposed { get; private set; }

        /// <summary>
        /// Returns if object change notification is suspended.
        /// </summary>
        public virtual bool IsObjectChangeNotificationSuspended
        {
            get { return false; }
        }

        #region IDisposable
        // Reference: http://msdn.microsoft.com/en-us/library/b1yfkh5e.aspx

        void IDisposable.Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Repeated calls do nothing after the first. Subclasses override this to release their own
        /// resources, and only then call base.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (Disposed)
                return;

            Disposed = true;
        }

        #endregion
    }
}
