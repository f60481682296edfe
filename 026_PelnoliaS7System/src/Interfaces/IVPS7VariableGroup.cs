using System;
using System.Collections.Generic;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.S7Variable;

using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    ///     Interface for group of variable. A variable group has a unique name and a list of variables.
    /// </summary>
    public interface IVPS7VariableGroup : IVPObject
    {
        /// <summary>
        /// Object bound as data context of the view that shows this group.
        /// </summary>
        object DataContext { get; set; }
        IVPS7VariableOwner Owner { get; }
        /// <summary>
        /// Group type decides which kind of table the group belongs to and which variables it may
        /// hold.
        /// </summary>
        EVPS7VariableGroupType GroupType { get; set; }
        bool IsExpanded { get; set; }
        string Comment { get; set; }
        string Name { get; set; }
        /// <summary>
        /// These flags only state what the user interface may offer; they do not enforce anything
        /// on the collection.
        /// </summary>
        bool AllowVariableAdd { get; set; }
        bool AllowVariableDelete { get; set; }
        bool AllowVariableEdit { get; set; }
        bool HasAddress { get; set; }
        /// <summary>
        /// Display order of the group inside its owner; kept consistent by EvaluateSequences on the
        /// owner.
        /// </summary>
        int Sequence { get; set; }

        /// <summary>
        ///     Determines the value for HMIs that want to display this group differently depending on the availability of their
        ///     contained variables. This tag does not actively perform any visibility or accessibility control!
        /// </summary>
        /// <value>
        ///     <c>true</c> if the group (its variables respectively) is meant to be available for HMIs; <c>false</c>
        ///     otherwise.
        /// </value>
        /// <remarks>
        ///     Prior to Dyon 19, this translated directly to GSD GV parameter Availability_Visu. It has been moved to the
        ///     groups level because GSD GV defines availability on a group level, but the actual internal file format of the
        ///     variables file configures availability per variable.
        /// </remarks>
        bool? AvailabilityVisu { get; set; }

        /// <summary>
        /// OPC UA availability of the group's variables, kept at group level like AvailabilityVisu.
        /// </summary>
        EVPOpcUaOpcUaAvailability AvailabilityOpcUa { get; set; }
        /// <summary>
        /// Untyped view of the contained variables for callers that do not know the group's
        /// variable type.
        /// </summary>
        IEnumerable<VPS7VariableBase> GroupVariables();

        /// <summary>
        ///     In case of groups expected to define the availability for every variable contained, this method validates that all
        ///     of them carry the proper <see cref="AvailabilityVisu"/>, in order that no residuals of old values are found.
        /// </summary>
        void ValidateAvailabilityVisu();
    }

    /// <summary>
    ///     A typed variable group.
    /// </summary>
    /// <typeparam name="TVariable">
    ///     Type of the variables to be contained in the group.
    /// </typeparam>
    public interface IVPS7VariableGroup<TVariable> : IVPS7VariableGroup
        where TVariable : VPS7VariableBase, new()
    {
        /// <summary>
        /// Typed collection; the new() constraint lets the group create variables of its own type.
        /// </summary>
        VPS7VariableCollection<TVariable> Variables { get; }
    }
}
