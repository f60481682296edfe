namespace Pelnolia.VPSystem.VPObjects.VPProjectManagement
{
    /// <summary>
    /// Represents the interface for exchanging
    /// </summary>
    public interface IVPExchangeable
	{
        /// <summary>
        /// Called when the instance has to be exchanged
        /// </summary>
        /// <returns>true if no error otherwise false</returns>
        bool Exchange();
	}
}
