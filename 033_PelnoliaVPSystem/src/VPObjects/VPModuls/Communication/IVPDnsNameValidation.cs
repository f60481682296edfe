using Pelnolia.VPSystem.VPManagement.Catalogmanagement;

namespace Pelnolia.VPSystem.VPObjects.VPModuls.Communication
{
    /// <summary>
    /// Validate net device names
    /// </summary>
    public interface IVPDnsNameValidation
    {
        #region Methods

        /// <summary>
        /// Validates the name of the device network.
        /// </summary>
        /// <param name="dnsDeviceName">Name of the device network.</param>
        /// <returns>
        /// the validation string or empty string if it is valid
        /// </returns>
        string ValidateDnsDeviceName(string dnsDeviceName);

        /// <summary>
        /// Gets the name of the device network.
        /// </summary>
        /// <param name="newDeviceCatalogItem">New device catalog item.</param>
        /// <param name="oldName">The old name.</param>
        string GetDeviceNetworkName(IVPCatalogItem newDeviceCatalogItem, string oldName);

        #endregion
    }
}
