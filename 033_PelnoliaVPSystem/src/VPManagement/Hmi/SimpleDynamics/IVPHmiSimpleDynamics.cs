namespace Pelnolia.VPSystem.VPManagement.Hmi.SimpleDynamics
{
    /// <summary>
    /// The SimpleDynamics model of the HMI controls, held by IVPModelViewManager.GlobalSvgDynamicsModel.
    /// </summary>
    public interface IVPHmiSimpleDynamics
    {
    }
}
