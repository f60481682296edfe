using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Datatype.Base;

namespace Pelnolia.S7System.Types
{
    /// <summary>
    /// Besteht aus Adresse und Datentyp.
    /// </summary>
    public class VPOperandInfo : IVPOperandInfo
    {
        /// <summary>
        /// Operand-Adresse im Dialekt des S7-Programmiersystems. z.B. "MD10.3B"
        /// </summary>
        public string OperandAddress { get; set; }

        /// <summary>
        /// Datentyp des Operanden.
        /// </summary>
        public S7DataTypeBaseDefinition.EVPS7DataTypes OperandDataType { get; set; }
    }
}
