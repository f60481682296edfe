/*
 * A tree item created without an owning item UI.
 */
namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    public class VPTreeFunctionItem : VPTreeItem
    {
        public VPTreeFunctionItem() : base(null)
        {
        }
    }
}
