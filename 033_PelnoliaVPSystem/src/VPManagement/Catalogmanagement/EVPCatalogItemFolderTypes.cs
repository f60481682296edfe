namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement
{
    /// <summary>
    /// Folder types for catalog folders item
    /// </summary>
    /// <remarks>
    /// This types can be used to restrict catalog entries
    /// </remarks>
    public enum EVPCatalogItemFolderTypes
    {
        /// <summary>
        /// No folder type
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Plc device folder
        /// </summary>
        PlcDevice,

        /// <summary>
        /// Periphery device folder
        /// </summary>
        PeripheryDevice,

        /// <summary>
        /// Drive device (drive folder)
        /// </summary>
        DriveDevice,

        /// <summary>
        /// HMI device folder
        /// </summary>
        HmiDevice,

        /// <summary>
        /// Other device folder
        /// </summary>
        OtherDevice,

        /// <summary>
        /// Vendor or product family folder
        /// </summary>
        Vendor,

        /// <summary>
        /// Folder of the devices that share an order number
        /// </summary>
        Hwdir
    }
}
