/*
 * Describes an HMI primitive catalog item with a settable WPF bitmap used as its preview image.
 */
namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement
{
    using System.Windows.Media.Imaging;

    public interface IVPCatalogItemHMI : IVPCatalogItemPrimitive
    {
        BitmapSource PreviewImageSource { get; set; }
    }
}
