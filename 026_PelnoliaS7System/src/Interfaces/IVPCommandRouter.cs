using System;
using Pelnolia.VPSystem.VPManagement.CommandManagement;


namespace Pelnolia.S7System.Interfaces
{
    /// <summary>Describes a router for commands.</summary>
    public interface IVPCommandRouter
    {
        /// <summary>Determines if the commmand currently can be executed or has state running.</summary>
        /// <params name="command"><b>The command to process.</b></params>
        /// <params name="parameter"><b>Optional parameners to process.</b></params>
        /// <returns>True if the command can be executed, otherwise false.</returns>
        bool CommandRoutingCanExecute(IVPCommand command, Object parameter);

        /// <summary>Executes the commmand.</summary>
        /// <params name="command"><b>The command to process.</b></params>
        /// <params name="parameter"><b>Optional parameners to process.</b></params>
        void CommandRoutingExecuted(IVPCommand command, Object parameter);
    }
}
