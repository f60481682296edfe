using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations
{
    /// <summary>
    /// Implementation of interface IVPPnDeviceModuleIoImageSetting.
    /// </summary>
    public class VPPnDeviceModuleIoImageSetting : IVPPnDeviceModuleIoImageSetting
    {
        /// <summary>
        /// Gets or sets the type of the EVPPn device module input output image.
        /// </summary>
        /// <value>
        /// The type of the image.
        /// </value>
        public EVPPnDeviceModuleIoImageTypes ImageType { get; set; }

        /// <summary>
        /// Gets the length of the input byte.
        /// </summary>
        /// <value>
        /// The length of the input byte.
        /// </value>
        public ushort ByteSize => GsdmlDataItem.Length;

        /// <summary>
        /// Gets a value indicating whether [allow negative values].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [allow negative values]; otherwise, <c>false</c>.
        /// </value>
        public bool SignedFlag => GsdmlDataItem.SignedFlag;

        /// <summary>
        /// Gets or sets the GSDML data item.
        /// </summary>
        /// <value>
        /// The GSDML data item.
        /// </value>
        public VPIoDataItem GsdmlDataItem { get; set; }
    }
}
