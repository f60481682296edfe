/*
 * Declares one transfer region, made of a direction flag, subslot and slot numbers on device and
 * controller side, a length, a device start address and a nullable controller start address, plus
 * a comment and text ids. TypeString and SubmoduleName take a flag for swapped inputs and outputs.
 */
namespace Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces
{
    public interface IVPPnIdeviceTransferregion
    {
        bool IsDeviceOutput { get; set; }

        uint SubslotNo { get; set; }

        int SlotNumber { get; set; }

        uint SubmoduleIdentNumber { get; }

        uint Length { get; set; }

        uint DeviceStartAdress { get; set; }

        uint? ControllerStartAddress { get; set; }

        string Comment { get; set; }

        string IdSubmoduleItem { get; }

        string TextId { get; }

        string CommentId { get; }

        string TypeString(bool swappedIos);

        string SubmoduleName(bool swappedIos);

        string Direction { get; }

        int SlotNumberController { get; set; }
    }
}
