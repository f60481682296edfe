/*
 * Holds one parameter of a block call: the bound variable (id, group, name), its absolute and
 * symbolic actual values, initial value, data type, comment and a review flag.
 */
using System;
using Pelnolia.S7System.S7Datatype;

namespace Pelnolia.S7System.Consistency
{
    public class VPBlockCallParameter
    {
        public Guid VariableId { get; set; }

        public string VariableGroup { get; set; }

        public string VariableName { get; set; }

        public string ActualValueAbsolute { get; set; }

        public string ActualValueSymbolic { get; set; }

        public string InitialValue { get; set; }

        public VPS7DataType DataType { get; set; }

        public string Comment { get; set; }

        public bool ReviewRequired { get; set; }
    }
}
