using System.Collections.Generic;

namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement
{
    /// <summary>
    /// Catalog item properties base interface
    /// </summary>
    /// <remarks>
    /// This interface is for binding item catalog information
    /// Implemented where this is necessary 
    /// </remarks>
    public interface IVPBaseCatalogItemProperties
    {
        /// <summary>
        /// Item name
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// General properties
        /// </summary>
        Dictionary<string, string> GeneralProperties { get; set; }

        /// <summary>
        /// Short item info from catalog
        /// </summary>
        string InfoText { get; set; }

        /// <summary>
        /// Image source object e.g from ImageSource type
        /// </summary>
        object ImageSource { get; set; }
    }
}
