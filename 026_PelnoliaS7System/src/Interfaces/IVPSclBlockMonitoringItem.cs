using Pelnolia.S7System.Enumeration;

namespace Pelnolia.S7System.Interfaces
{
    using CompilerManagement.Arguments;

    /// <summary>
    /// Interface that defines requirements for debugging SCL blocks.
    /// </summary>
    public interface IVPSclBlockMonitoringItem : IVPS7BlockMonitoringItem
    {
        /// <summary>
        /// Compiler variable info used to map the monitored SCL item to its variable.
        /// </summary>
        VPCompilerSclVariableInfo VariableInfo { get; set; }
    }
}
