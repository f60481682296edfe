using Pelnolia.S7System.Contracts.Variables;
using Pelnolia.S7System.CompilerManagement.Enumeration;
using Pelnolia.S7System.S7Block;
using Pelnolia.VPSystem.VPManagement.CompilerManagement;

namespace Pelnolia.S7System.CompilerManagement.Arguments
{
    /// <summary>
    /// Arguments:
    /// Syntaxüberprüfung für Methodenaufrufe
    /// </summary>
    public class VPCompilerSyntaxCheckArguments : VPCompilerBaseArguments
    {
        #region ++++++++++++ PROPERTIES ++++++++++++

        /// <summary>
        /// kodierter, formatierter Quellcode (AWL/S7)
        /// </summary>
        public string EncodedCodeLine { get; set; }

        /// <summary>
        /// Quellcode (AWL/S7) - used by compiler messages
        /// </summary>
        public string CodeLine { get; set; }

        /// <summary>
        /// bereitstehender Quellcode - Zeichenketten formatiert
        /// </summary>
        public bool IsFormated { get; set; }

        public bool IsBlockCall { get; set; }

        /// <summary>
        /// Zeilennummer
        /// </summary>
        public uint Line { get; set; }

        /// <summary>
        /// Netzwerknummer
        /// </summary>
        public uint Network { get; set; }

        /// <summary>
        /// Bei der Syntaxanalyse wird der Wert auf null gesetzt.
        /// </summary>
        public int RequestCount { get; set; }

        #endregion

        #region ++++++++++++ CONSTRUCTORS ++++++++++++

        /// <summary>
        /// The action is chosen by the caller, so this type serves more than one syntax check kind.
        /// </summary>
        public VPCompilerSyntaxCheckArguments(S7Block.S7Block block, EVPCompilerAction action, string codeLine)
            : base(block, action)
        {
            CodeLine = codeLine;
        }

        #endregion
    }
}
