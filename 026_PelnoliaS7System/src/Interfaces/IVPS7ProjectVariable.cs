using System;
using System.Xml.Linq;

using Pelnolia.S7System.AddressManagement.Interfaces;
using Pelnolia.S7System.Contracts.Variables;
using Pelnolia.S7System.Enumeration;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// Symbol-table variable with address checks, name checks and XML persistence.
    /// </summary>
    public interface IVPS7ProjectVariable : IVPS7Variable, IVPAddressOwner, IVPS7VariableProperties, IVPConsistencyMemberSymbol
    {
        /// <summary>
        /// Name of the table or object that owns this variable.
        /// </summary>
        string OwnerName { get; }

        /// <summary>
        /// Gets the invalid address error message.
        /// </summary>
        /// <value>
        /// The invalid address error.
        /// </value>
        string InValidAddressError { get; }

        /// <summary>
        /// Tree expansion state in the view.
        /// </summary>
        bool IsExpanded { get; set; }

        /// <summary>
        /// Operand area of the address.
        /// </summary>
        EVPS7VariableOperandType OperandType { get; set; }

        /// <summary>
        /// True when the name failed validation, with InValidNameError as the text.
        /// </summary>
        bool IsNameError { get; }

        string InValidNameError { get; }

        /// <summary>
        /// Combined error text.
        /// </summary>
        string Error { get; }

        /// <summary>
        /// When set, moving the variable does not carry its group along.
        /// </summary>
        bool SuspendGroupMove { get; set; }

        /// <summary>
        /// Sets the availability.
        /// </summary>
        /// <param name="flag">if set to <c>true</c> [flag].</param>
        /// <param name="withEvent">if set to <c>true</c> [with event].</param>
        void SetAvailability(bool flag, bool withEvent = true);

        /// <summary>
        /// Sets the availability opc ua.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="withEvent">if set to <c>true</c> with event arguments.</param>
        void SetAvailabilityOpcUa(EVPOpcUaOpcUaAvailability value, bool withEvent = true);

        /// <summary>
        /// With withStructureCheck set, structure members are checked as well.
        /// </summary>
        bool ValidateVariableName(bool withStructureCheck = false);

        /// <summary>
        /// Serializes the variable into an XML element.
        /// </summary>
        XElement CreateXmlStream();

        /// <summary>
        /// Gives the variable a new identity, for example after copying it.
        /// </summary>
        void SetNewId(Guid id);
    }
}
