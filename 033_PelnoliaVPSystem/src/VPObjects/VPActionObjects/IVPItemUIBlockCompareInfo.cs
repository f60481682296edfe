namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    using Pelnolia.VPSystem.VPTypes.Enumeration;
    using System.Windows.Controls;

    /// <summary>
    /// Information for business item compare.
    /// </summary>
    public interface IVPItemUIBlockCompareInfo
    {
        /// <summary>
        /// Gets or sets message text
        /// </summary>
        string Message { get; set; }

        /// <summary>
        /// Gets or sets a detail text
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a compared business item is equal to view a group business item  
        /// </summary>
        bool IsEqual { get; set; }
    }
}
