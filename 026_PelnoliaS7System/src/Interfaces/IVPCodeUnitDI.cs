using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPManagement.SettingsManagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// A code unit that is a data block instance. It may belong to a multi-instance function block.
    /// </summary>
    public interface IVPCodeUnitDI: IVPCodeUnit
    {
        /// <summary>
        /// Indicates whether multi instance is used.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is multi instance; otherwise, <c>false</c>.
        /// </value>
        bool IsMultiInstance { get; set; }

        /// <summary>
        /// Gets the instance reference codeunit of a multiinstance DI.
        /// </summary>
        /// <value>
        /// The instance reference.
        /// </value>
        IVPCodeUnitFb InstanceReference { get; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has structure error.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has structure error; otherwise, <c>false</c>.
        /// </value>
        bool HasStructureError { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this codeunit has warning.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has warning; otherwise, <c>false</c>.
        /// </value>
        bool HasWarning { get; set; }
        /// <summary>
        /// Narrows the symbol table inherited from IVPCodeUnit to the data block interface type.
        /// Code that reads this property through IVPCodeUnit gets the base declaration instead.
        /// </summary>
        IVPCodeUnitDBInterface SymbolTable { get; }
    }
}
