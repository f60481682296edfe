using Pelnolia.S7System.AddressManagement.Interfaces;
using Pelnolia.S7System.EventArguments;
using Pelnolia.S7System.Notification;
using Pelnolia.VPSystem.VPObjects.VPFolders;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using System;
using System.Collections.Generic;
using Pelnolia.S7System.Enumeration;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    ///     Interface for an IVPS7VariableOwner (table with a collection of variable).
    /// </summary>
    public interface IVPS7VariableOwner : IVPFolderOwner, IVPExchangeable, IVPGlobalEventCacheOwner
    {
        /// <summary>
        /// Raised when the variable collection of the table changes state.
        /// </summary>
        event EventHandler<VPCollectionStatusChangedEventArgs> CollectionChanged;

        /// <summary>
        /// While false, change notices from variables are not meant to be passed on; turn it back
        /// on after bulk edits.
        /// </summary>
        bool NotificationActive { get; set; }
        /// <summary>
        /// Marks that address recalculation is running, so callers can avoid starting it again.
        /// </summary>
        bool IsAddressRecalcActive { get; set; }
        bool IsVariablesExtracted { get; set; }
        string Category { get; }
        bool IsChanged { get; set; }
        EVDViewModelInterfaceType InterfaceType { get; }

        IVPS7Project ProjectOwner { get; }

        /// <summary>
        /// sender is the variable being renamed, so its own current name is not counted as a clash.
        /// </summary>
        bool IsVariableNameExist(object sender, string newName);

        /// <summary>
        /// Validates all variables of <see cref="IVPS7Project.GetProjectSymbolTables(System.Nullable{Pelnolia.S7System.Enumeration.EVPS7VariableGroupType})"/> 
        /// collection if given <see cref="IVPS7Variable"/> <paramref name="sender"/> address already exists. 
        /// </summary>
        /// <param name="sender">The variable which is checked for given address <paramref name="newAddress"/></param>
        /// <param name="scopeId">The scope id of the variable <paramref name="sender"/></param>
        /// <param name="newAddress">The address which is checked for given variable <paramref name="sender"/></param>
        /// <returns>True if address already exists, false if not.</returns>
        bool IsVariableAddressExist(IVPS7Variable sender, Guid scopeId, string newAddress);

        /// <summary>
        /// Returns false when the variable could not be moved into a matching group.
        /// </summary>
        bool MoveToVariableGroup(IVPS7Variable variable);

        bool RemoveVariable(IVPS7Variable variable);

        /// <summary>
        /// Determines whether exists variable in <see cref="IVPS7Project.GetProjectSymbolTables()"/> collection by given name.
        /// </summary>
        /// <param name="name"></param>
        /// <returns>True if exists.</returns>
        bool ExistsVariableByName(string name);

        /// <summary>
        /// Single entry point for variables to report a change; context says what changed.
        /// </summary>
        void OnVariableChanged(IVPS7Variable variable, EVPVariableChangeContext context);

        /// <summary>
        /// Searches in the collections of <see cref="IVPS7Project.GetProjectSymbolTables"/> for variable
        /// with given name.
        /// </summary>
        /// <param name="name">The name of the variable.</param>
        /// <returns>Return <see cref="IVPS7Variable"/> null if not found.</returns>
        IVPS7Variable GetVariableByName(string name);
        /// <summary>
        /// Can return several variables, since one name may occur in more than one table or scope.
        /// </summary>
        IEnumerable<IVPS7Variable> GetVariablesByName(string name);

        /// <summary>
        /// Renumbers the Sequence values of groups and variables after inserts, moves or removals.
        /// </summary>
        void EvaluateSequences();

        bool IsVariableGroupExists(string group);
        IVPS7VariableGroup GetVariableGroupByName(string group);

        /// <summary>
        /// Gets an enumeration of all variables from all shared variable groups that are are available in this variable 
        /// container.
        /// </summary>
        /// <returns>An enumeration of all variables from all shared variable groups that are available in this variable 
        /// container. </returns>
        IEnumerable<IVPS7Variable> UnionOfVariables();
    }
}
