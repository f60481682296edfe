namespace Pelnolia.VPSystem.VPObjects.VPElements.MotionControl
{
    /// <summary>
    /// The acyclic part of the data exchange of an axis.
    /// </summary>
    public interface IVPAcyclicComConfiguration
    {
    }
}
