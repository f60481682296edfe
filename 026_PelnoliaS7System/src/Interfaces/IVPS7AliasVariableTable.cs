using System;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.S7Variable;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPFolders;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using System.Collections.Generic;
using Pelnolia.VPSystem.VPManagement.SettingsManagement;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// An alias variable table that can be active. Variables are appended to it and looked up by
    /// address.
    /// </summary>
    public interface IVPS7AliasVariableTable : IVPVariableTableInterfaceOwner,
        IVPS7VariableOwner,
        IVPSettingSource,
        IVPHeaderInfo 
    {
        /// <summary>
        /// Gets the type of alias variable table.
        /// </summary>
        EVDVariableTableType Type { get; }

        /// <summary>
        /// Gets or sets a value indicating whether this codeunit interface is the one which is currently active.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is active; otherwise, <c>false</c>.
        /// </value>
        bool IsActive { get; set; }

        /// <summary>
        /// Gets the item owner of this VersaPro object.
        /// </summary>
        IVPItem ItemOwner { get; }

        /// <summary>
        /// Gets the related item data of the item owner.
        /// </summary>
        IVPItemDataObject ItemData { get; }

        /// <summary>
        /// Gets a guid for this symbol table.
        /// </summary>
        Guid TableId { get; }

        /// <summary>
        /// Gets the item UI.
        /// </summary>
        /// <value>
        /// The item UI.
        /// </value>
        IVPItemUI ItemUI { get; }

        /// <summary>
        /// Appends the s7 variable.
        /// </summary>
        /// <param name="s7Variable">The variable.</param>
        bool AppendVariable(IVPS7Variable s7Variable);

        /// <summary>
        /// One address may be held by several symbols, so this returns a sequence of variables.
        /// </summary>
        IEnumerable<IVPS7SymbolVariable> GetVariablesByAddress(string address); 
    }
}
