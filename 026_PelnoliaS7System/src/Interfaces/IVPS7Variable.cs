using System.Collections.Generic;
using System.Xml.Linq;

using Pelnolia.S7System.AddressManagement.Interfaces;
using Pelnolia.S7System.Contracts.Variables;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.S7Value.Interface;
using Pelnolia.S7System.S7Variable;
using Pelnolia.S7System.Notification;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// Variable with its value slots, address, error tracking and conversion into other owner
    /// tables.
    /// </summary>
    public interface IVPS7Variable : IVPS7VariableProperties, IVPVariable, IVPGlobalEventCacheOwner, IVPAddressOwner
    {
        /// <summary>
        /// Value in the default slot.
        /// </summary>
        IVPS7VariableValue ActualValue { get; set; }

        /// <summary>
        /// Indexed value slot; the valid range depends on the implementation.
        /// </summary>
        IVPS7VariableValue this[int actualValueIndex] { get; set; }

        /// <summary>
        /// Gets the display format.
        /// </summary>
        /// <value>
        /// The display format.
        /// </value>
        EVPS7VariableValueDisplayFormat DisplayFormat { get; }

        /// <summary>
        /// PDO information for this variable.
        /// </summary>
        IVPS7VariablePdoInfo PdoInfo { get; set; }

        /// <summary>
        /// Gets a value indicating which InterfaceType is used
        /// </summary>
        /// <value>
        /// The kind of the interface type.
        /// </value>
        EVDViewModelInterfaceType InterfaceType { get; }

        /// <summary>
        /// Error codes grouped by error type.
        /// </summary>
        Dictionary<EVPVariableErrorType, VPConcurrentList<int>> Errors { get; }

        /// <summary>
        /// Gets the reference table owner.
        /// </summary>
        IVPS7VariableOwner OwnerTableReference { get; }

        /// <summary>
        /// Converts this instance to a <see cref="IVPS7VariableOwner"/> with append all specific properties.
        /// </summary>
        /// <typeparam name="TCastTo">The type of the cast to.</typeparam>
        /// <param name="target">The target.</param>
        /// <returns></returns>
        TCastTo CastTo<TCastTo>(IVPS7VariableOwner target) where TCastTo : VPS7VariableBase, new();

        /// <summary>
        /// Non-generic form of CastTo that converts the variable for the target owner.
        /// </summary>
        IVPS7Variable CastTo(IVPS7VariableOwner target);

        /// <summary>
        /// Recalculates the address after the layout has changed.
        /// </summary>
        void RecalcAddress();

        /// <summary>
        /// Handler for status changes on related objects.
        /// </summary>
        void OnObjectChanged(object sender, EVPStatusChangeType message);

        /// <summary>
        /// Setups the error structure.
        /// </summary>
        /// <param name="type">The type of error.</param>
        /// <param name="clearErrors">Determines if other errors with same type must set clear flag</param>.
        /// <param name="error">If defined the error code for this instance.</param>
        void SetError(EVPVariableErrorType type, bool clearErrors, int error);

        /// <summary>
        /// Intitializes the specified data.
        /// </summary>
        /// <param name="data">The data.</param>
        void Inititalize(XElement data = null);
    }
}
