using Pelnolia.S7System.Enumeration;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement.Consistency;

namespace Pelnolia.S7System.Consistency.CodeAnalyzer
{
    /// <summary>
    /// Class represents code lines, which are part of client code and are of relevance
    /// </summary>
    /// <remarks>
    /// possible values are: 
    ///     - absolute and symbolic operands
    ///     - operands, which reside behind the assignment and in comparison
    ///     - jumpmarks
    /// </remarks>
    /// <example>
    /// Example for a code line   :=  "OPERAND1" := OPERAND2;
    /// -> Service should be able to detect following code lines: 
    ///                              "OPERAND1"
    ///                              OPERAND2
    /// </example>
    public class VPAnalyzedCodeLine : IVPAnalyzedCodeLine
    {
        #region Interface IVPAnalyzedCodeLine

        /// <summary>
        /// contains complete code line
        /// </summary>
        public string CodeLine
        {
            // Holds the whole source line so the usage can be shown in context, not just the
            // operand.
            get;
            set;
        }

        /// <summary>
        /// contains detected operand
        /// </summary>
        public string Operand
        {
            get;
            set;
        }

        /// <summary>
        /// contains info about the assignment or arithmetic operator
        /// </summary>
        public string Operator
        {
            // Records which assignment or arithmetic operator the operand was found next to.
            get;
            set;
        }

        /// <summary>
        /// the line number
        /// </summary>
        public int LineNumber
        {
            get;
            set;
        }

        /// <summary>
        /// the <see cref="EVPAssignmentType"/> specifying the type that will return the operand
        /// </summary>
        public EVPAssignmentType ValueAccessType
        {
            get;
            set;
        }

        /// <summary>
        /// Gets/sets if the operand can not be determined due to indirect addressing
        /// </summary>
        public bool HasIndirection
        {
            // True when an index or pointer keeps the operand from being resolved to one fixed
            // address.
            get;
            set;
        }

        /// <summary>
        /// The flag determines whether a code unit is a peripheral or not 
        /// </summary>
        public bool IsPeriphery
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// constructor
        /// </summary>
        public VPAnalyzedCodeLine()
        {
            // Explicitly starts as directly addressed; an analyzer must set this to true when it
            // finds indirection.
            this.HasIndirection = false;
        }
    }
}
