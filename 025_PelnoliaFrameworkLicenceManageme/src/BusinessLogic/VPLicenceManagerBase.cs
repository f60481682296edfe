namespace Pelnolia.Framework.LicenceManagement.BusinessLogic
{
    /// <summary>
    /// This class is used to declare methods that are required to manage license keys for various PELNOLIA SPEED7 tools.
    /// </summary>
    public abstract class VPLicenceManagerBase
    {
        /// <summary>
        /// Subclasses may refuse this call outright; the EtherCAT manager throws here.
        /// </summary>
        public abstract void UpdateLicence();
        public abstract bool IsLicenceOk { get; }
    }
}
