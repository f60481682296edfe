using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPManagement.OutputManagement
{
    /// <summary>
    /// Class provides a display error code position, so a linenumber, columnnumber or networknumber can be displayed during collecting error messages.
    /// </summary>
    public class VPDisplayErrorCodePosition : IVPDisplayErrorCodePosition
    {
        /// <summary>
        /// Gets or sets the blockname, where the error occurs
        /// </summary>
        public string BlockName { get; set; }

        /// <summary>
        /// Gets or sets the networknumber, where the error occurs
        /// </summary>
        public int NetworkNumber { get; set; }

        /// <summary>
        /// Gets or sets the actual codeelement wich holds the position, where the error has occured
        /// </summary>
        public object CodeElement { get; set; }

        /// <summary>
        /// Gets or sets the linenumber, where the error occurs
        /// </summary>
        public int LineNumber { get; set; }

        /// <summary>
        /// Gets or sets the columnnumber, where the error occurs
        /// </summary>
        public int ColumnNumber { get; set; }

        /// <summary>
        /// Gets or sets the error code, so a system message can be displayed for more detail informations
        /// </summary>
        public int ErrorCode { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="VPDisplayErrorCodePosition" /> class.
        /// </summary>
        /// <param name="blockName">Blockname</param>
        /// <param name="networkNumber">Networknumber</param>
        /// <param name="lineNumber">Linenumber</param>
        /// <param name="codeElement">Codeelement</param>
        public VPDisplayErrorCodePosition(string blockName, int networkNumber, int lineNumber, object codeElement)
        {
            // Positions without a column use 0.
            InitializeDisplayErrorCodePosition(blockName, networkNumber, lineNumber, 0, codeElement);
        }

        /// <summary>
        /// Position without a code element and column.
        /// </summary>
        public VPDisplayErrorCodePosition(string blockName, int networkNumber, int lineNumber)
            : this(blockName, networkNumber, lineNumber, 0, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VPDisplayErrorCodePosition" /> class.
        /// </summary>
        /// <param name="blockName">Blockname</param>
        /// <param name="networkNumber">Networknumber</param>
        /// <param name="lineNumber">Linenumber</param>
        /// <param name="columnNumber">Columnnumber</param>
        /// <param name="codeElement">Codeelement</param>
        public VPDisplayErrorCodePosition(string blockName, int networkNumber, int lineNumber, int columnNumber, object codeElement)
        {
            // ErrorCode is not set by either constructor and stays 0 until assigned.
            InitializeDisplayErrorCodePosition(blockName, networkNumber, lineNumber, columnNumber, codeElement);
        }

        /// <summary>
        /// Used inside the constructor to initialized all members
        /// </summary>
        /// <param name="blockName">Blockname</param>
        /// <param name="networkNumber">Networknumber</param>
        /// <param name="lineNumber">Linenumber</param>
        /// <param name="columnNumber">Columnnumber</param>
        /// <param name="codeElement">Codeelement</param>
        private void InitializeDisplayErrorCodePosition(string blockName, int networkNumber, int lineNumber, int columnNumber, object codeElement)
        {
            BlockName = blockName;
            NetworkNumber = networkNumber;
            LineNumber = lineNumber;
            ColumnNumber = columnNumber;
            CodeElement = codeElement;
        }
    }
}
