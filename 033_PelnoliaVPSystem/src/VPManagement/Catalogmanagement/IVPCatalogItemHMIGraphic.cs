/*
 * Adds a graphic control name and the control's raw byte content to an HMI catalog item.
 */
namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement
{
    public interface IVPCatalogItemHMIGraphic:IVPCatalogItemHMI
    {
        string GraphicControlName { get; set; }
        byte[] GraphicControlContent { get; set; }
    }
}
