namespace Pelnolia.VPSystem.VPManagement.Hmi.PropertyTree
{
    /// <summary>
    /// The PropertyTree model of the HMI controls, held by IVPModelViewManager.GlobalSvgPropertyTreeModel.
    /// </summary>
    public interface IVPHmiPropertyTree
    {
    }
}
