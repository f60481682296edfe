namespace Pelnolia.VPSystem.VPObjects.VPComponents
{
    /// <summary>
    /// Interface describing the power consumption.
    /// </summary>
    public interface IVPComponentPowerConsumption
    {
        #region "Properties"

        /// <summary>
        /// Gets the current demand and supply.
        /// </summary>
        int CurrentDemand { get; }
        #endregion
    }
}
