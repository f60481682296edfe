/*
 * Exposes a status variable's address data type specification, its current value and a hash code,
 * and lets a caller set an IEC name restriction level.
 */
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.S7System.S7Value.Interface;
using Pelnolia.S7System.Enumeration;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// IVPS7StatusVariable
    /// </summary>
    public interface IVPS7StatusVariable
    {
        S7DataTypeBaseDefinition AddressDataTypeSpec { get; }
        IVPS7VariableValue ActualValue { get; }

        int HashCode { get; }

        void SetIecNameRestriction(EVPRestrictLevel restriction);
    }
}
