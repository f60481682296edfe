/*
 * Adds address info, a data type tag and object, an operand type and an empty-variable flag to a
 * named variable owner.
 */
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.S7Variable;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// Interface definition for a ProjectVariableAddressOrName owner.
    /// </summary>
    public interface IVPProjectVariableAddressOrNameOwner : IVPProjectVariableNameOwner
    {
        VPVariableAddressInfo AddressInfo { get; }

        /// <summary>
        /// DataTypeTag can be set, while DataType is read-only.
        /// </summary>
        string DataTypeTag { get; set; }

        EVPS7VariableOperandType OperandType { get; set; }

        IVPS7DataType DataType { get; }

        bool IsEmptyVariable { get; }
    }
}
