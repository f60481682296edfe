namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    using Pelnolia.VPSystem.VPTypes.Enumeration;
    
    /// <summary>
    /// Information for status info.
    /// </summary>
    public interface IVPItemInfoStatusInfo
    {
        /// <summary>
        /// Gets or sets a source name for informed data
        /// </summary>
        string Source { get; set; }

        /// <summary>
        /// Gets or sets message text
        /// </summary>
        string MessageText { get; set; }

        /// <summary>
        /// Gets or sets a detail text
        /// </summary>
        string DescriptionText { get; set; }       

        /// <summary>
        /// Gets or sets an identifier for an item info state
        /// </summary>
        EVPItemInfoState ItemInfoState { get; set; }
        
        /// <summary>
        /// Gets or sets the image for status info
        /// </summary>
        string StatusImageSource { get; set; }

        /// <summary>
        /// Gets or sets a value if this item error is a generic error or a spcific idendified error. In case of an generic error there is no navigation
        /// to a bad element. Genric error means an error message which was read from a source file without specific informations for the error.
        /// </summary>
        bool IsGenericInfo { get; set; }
    }
}
