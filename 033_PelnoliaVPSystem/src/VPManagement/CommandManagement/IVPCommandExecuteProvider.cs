namespace Pelnolia.VPSystem.VPManagement.CommandManagement
{
    using System;

    /// <summary>
    /// Interface for executing commands
    /// </summary>
    public interface IVPCommandExecuteProvider : IDisposable
    {
        /// <summary>
        /// Determines whether this instance can execute the specified command
        /// </summary>
        /// <param name="command">The command.</param>
        /// <returns></returns>
        bool CanExecuteCommand(IVPCommand command, object parameter);
        /// <summary>
        /// Executes the specified command.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameter">parameter.</param>
        void ExecuteCommand(IVPCommand command, object parameter);
    }

}
