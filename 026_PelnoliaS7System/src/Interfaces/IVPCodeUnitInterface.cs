using System;
using System.Collections;
using System.Collections.Generic;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Notification;
using Pelnolia.S7System.S7Block;
using Pelnolia.S7System.S7Variable;
using Pelnolia.VPSystem.VPObjects.VPFolders;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Pelnolia.S7System.S7Datatype;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// The symbol table of a code unit. Its variable groups are selected by group type.
    /// </summary>
    public interface IVPCodeUnitInterface : IVPS7VariableOwner,
        IVPGlobalEventCacheOwner,
        IVPS7VariableEnumeratorOwner
    {
        /// <summary>
        /// Occurs when variables change.
        /// </summary>
        event DVPVariableTableContextChangeDelegate VariableTableContextChanged;

        /// <summary>
        /// Gets or sets a value indicating whether changenotification should be supressed.
        /// </summary>
        /// <value><b>True</b> to suppress change notification, otherwise <b>false</b>.</value>
        bool SuspendChangeNotification { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is in initialize code unit phase.
        /// </summary>
        /// <value><b>True</b> if the initialize codeunit phase has the state, otherwise <b>false</b>.</value>
        bool IsInitializing { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the symbol table requires a recalculation of "logical" content
        /// e.g. the header timestamp of the S7code codeunit and its networks/code lines must be recalculated.
        /// </summary>
        /// <value><b>True</b> to enforce an recalculation of the S7Code timestamp, otherwise <b>false</b>.</value>
        bool RecalcHeaderTimeStampRequired { get; set; }

        /// <summary>
        /// Gets the block owner of this symboltable.
        /// </summary>
        /// <value>The block owner of this symboltable.</value>
        S7Block.S7Block BlockOwner { get; }

        /// <summary>
        /// Sets the recalc requirement of HeaderTimeStamp explicite. This is useful to call for example when only a item property
        /// of symbol changed.
        /// </summary>
        /// <param name="recalcRequirered">if set to <c>true</c> [recalc requirered].</param>
        void SetRecalcHeaderTimeStampRequirerExplicite(bool recalcRequirered);
        
        /// <summary>
        /// Gets the variable group of a symbol table by type of the group.
        /// </summary>
        /// <param name="variableGroupType">Type of the variable group.</param>
        /// <returns>The variable group or null if not existing.</returns>
        IVPS7VariableGroup GetVariableGroup(EVPS7VariableGroupType variableGroupType);

        /// <summary>
        /// Gets all existing variable groups by given types.
        /// </summary>
        /// <param name="variableGroupTypes">The variable group types.</param>
        /// <returns>List of found variable groups.</returns>
        IEnumerable<IVPS7VariableGroup> GetVariableGroups(IEnumerable<EVPS7VariableGroupType> variableGroupTypes);

        /// <summary>
        /// Gets or sets the date and time of the last change.
        /// </summary>
        /// <value>The date and time of the last change.</value>
        DateTime LastChange { get; set; }

        /// <summary>
        /// Blocks until the variables have been initialized. Call it before reading variables that
        /// may still be loading.
        /// </summary>
        void WaitForVariableInitialization();
    }
}
