using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Consistency;

namespace Pelnolia.VPSystem.VPManagement.Consistency
{
    /// <summary>
    /// Jump target for graphical code that also identifies an element inside the network.
    /// </summary>
    public class VPConsistencyJumpToDataItemGraphical : VPConsistencyJumpToDataItem
    {
        /// <summary>
        /// Gets the id of the element
        /// </summary>
        public string ElementId { get; }

        /// <summary>
        /// Used in constructor to initialize all members correctly
        /// </summary>
        /// <param name="blockName">Name of the block</param>
        /// <param name="networkNumber">Networknumber of the block (=position)</param>
        /// <param name="elementId">Id of the element</param>
        public VPConsistencyJumpToDataItemGraphical(string blockName, int networkNumber, string elementId)
        {
            // The block and network members come from the base class.
            BlockName = blockName;
            Network = networkNumber;
            ElementId = elementId;
        }
    }
}
