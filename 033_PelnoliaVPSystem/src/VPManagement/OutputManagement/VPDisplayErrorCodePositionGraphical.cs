using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPManagement.OutputManagement
{
    /// <summary>
    /// Class provides a display error code position, so a linenumber, columnnumber or networknumber can be displayed during collecting error messages.
    /// </summary>
    public class VPDisplayErrorCodePositionGraphical : VPDisplayErrorCodePosition, IVPDisplayErrorCodePositionGraphical
    {
        /// <summary>
        /// Gets or sets the detailed graphical code position
        /// </summary>
        public EVPGraphicalCodePosition CodePositionDetail { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="VPDisplayErrorCodePositionGraphical" /> class.
        /// </summary>
        /// <param name="blockName">Blockname</param>
        /// <param name="networkNumber">Networknumber</param>
        /// <param name="lineNumber">Linenumber</param>
        /// <param name="codeElement">Codeelement</param>
        /// <param name="codePositionDetail">Detailed graphical code position</param>
        public VPDisplayErrorCodePositionGraphical(string blockName, int networkNumber, int lineNumber, object codeElement, EVPGraphicalCodePosition codePositionDetail)
            : base(blockName, networkNumber, lineNumber, codeElement)
        {
            // Block, network, line and element are set by the base class; the column is always 0
            // here.
            CodePositionDetail = codePositionDetail;
        }

    }
}
