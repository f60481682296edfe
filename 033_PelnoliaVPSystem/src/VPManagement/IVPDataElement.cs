using System;

namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Item created from a template. It carries the template as an integer link and also as a
    /// template Guid plus group Guid. BaseLink is the integer link to its base.
    /// </summary>
    public interface IVPDataElement : IVPDataItem
    {
        /// <summary>
        /// Gets or sets the link to the template this item has been created with
        /// </summary>
        /// <value>The data template link.</value>
        int DataTemplateLink{get;set;}

        /// <summary>
        /// Gets or sets the data template GUID.
        /// </summary>
        /// <value>The data template GUID.</value>
        Guid DataTemplateGuid { get; set; }

        /// <summary>
        /// Gets or sets the data template group id.
        /// </summary>
        /// <value>The data template group id.</value>
        Guid DataTemplateGroupId { get; set; }

        /// <summary>
        /// Gets or sets the base link.
        /// </summary>
        /// <value>The base link.</value>
        int BaseLink{get;set;}
    }
}
