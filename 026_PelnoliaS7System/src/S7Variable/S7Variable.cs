using Pelnolia.S7System.Enumeration;

namespace Pelnolia.S7System.S7Variable
{
    /// <summary>
    /// A variable of a block interface (IN, OUT, IN_OUT, STAT, TEMP, ...); structured variables hold
    /// their members as sub-items.
    /// </summary>
    public class S7Variable : VPS7VariableBase
    {
        /// <summary>
        /// The interface section the variable is declared in.
        /// </summary>
        public EVPS7VariableGroupType GroupType { get; set; }

        /// <summary>
        /// The structured variable this variable is a member of, or null at the top level.
        /// </summary>
        public S7Variable Parent { get; set; }

        /// <summary>
        /// The members of a structured variable.
        /// </summary>
        public VPS7VariableCollection<S7Variable> SubItems { get; } = new VPS7VariableCollection<S7Variable>();
    }
}
