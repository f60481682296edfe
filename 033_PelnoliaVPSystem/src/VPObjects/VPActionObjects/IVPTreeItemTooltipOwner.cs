namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Describes a tree item which provides tooltip information.
    /// </summary>
    public interface IVPTreeItemTooltipOwner
    {
        /// <summary>
        /// Gets the tooltip header.
        /// </summary>
        string TooltipHeader { get; }

        /// <summary>
        /// Gets the tooltip message.
        /// </summary>
        string TooltipMessage { get; }

        /// <summary>
        /// Gets the tooltip description.
        /// </summary>
        string TooltipDescription { get; }

        /// <summary>
        /// Gets the tooltip remark.
        /// </summary>
        string TooltipRemark { get; }

        /// <summary>
        /// Gets the tooltip preview image.
        /// </summary>
        BitmapSource TooltipPreviewImage { get; }
    }
}
