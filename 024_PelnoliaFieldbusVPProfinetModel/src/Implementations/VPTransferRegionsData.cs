/*
 * Holds one transfer region's direction, byte length, device and controller start addresses, slot
 * number and comment as plain settable properties.
 */
namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations
{
    public class VPTransferRegionsData
    {
        public bool IsDeviceOutput { get; set; }

        public uint Length { get; set; }

        public uint DeviceStartAdress { get; set; }

        public uint ControllerStartAdress { get; set; }

        public int SlotNumber { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// Overwrites all six properties from another instance; a null argument throws on first
        /// access.
        /// </summary>
        public void CopyFrom(VPTransferRegionsData regionData)
        {
            this.IsDeviceOutput = regionData.IsDeviceOutput;
            this.Length = regionData.Length;
            this.DeviceStartAdress = regionData.DeviceStartAdress;
            this.ControllerStartAdress = regionData.ControllerStartAdress;
            this.SlotNumber = regionData.SlotNumber;
            this.Comment = regionData.Comment;
        }
    }
}
