/*
 * Plain data holder for a block name, network number and line number.
 */
namespace Pelnolia.VPSystem.VPManagement.Consistency
{
    public class VPConsistencyJumpToDataItem
    {
        public string BlockName { get; set; }

        public int Network { get; set; }

        public int LineNumber { get; set; }
    }
}
