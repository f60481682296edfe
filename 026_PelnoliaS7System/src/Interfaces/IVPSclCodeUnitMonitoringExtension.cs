namespace Pelnolia.S7System.Interfaces
{
    using System.Collections.Generic;

    using CompilerManagement.Arguments;

    /// <summary>
    ///     Interface that provides extension methods for monitoring status display in SCL blocks.
    /// </summary>
    public interface IVPSclCodeUnitMonitoringExtension
    {
        #region Properties

        /// <summary>
        /// Maps SCL source lines to generated STL lines, needed to show status in SCL code.
        /// </summary>
        List<VPSclToStlLineMapping> SclToStlLineMappingList { get; set; }
        /// <summary>
        /// Set once both mapping lists are filled, so they are not rebuilt on each monitoring pass.
        /// </summary>
        bool MappingListsInitialized { get; set; }
        List<VPCompilerSclLineToVariablesMapping> SclLineToVariableMappingList { get; set; }

        #endregion
    }
}
