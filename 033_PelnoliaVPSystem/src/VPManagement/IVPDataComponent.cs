using System;

namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Component built from a catalog entry. CatalogId and Version record the catalog version that
    /// created it. DataTemplateLink is the integer link to the template, DataTemplateGuid its
    /// global id, and DataTemplateGroupID the template group.
    /// </summary>
    public interface IVPDataComponent : IVPDataContent
    {
        /// <summary>
        /// Gets or sets the catalogue ID which version initiate this component in project.
        /// </summary>
        /// <value>The catalog id.</value>
        int CatalogId{get;set;}

        /// <summary>
        /// Gets or sets the component type class.
        /// </summary>
        /// <value>The class.</value>
        string Class{get;set;}

        /// <summary>
        /// Gets or sets the component order number.
        /// </summary>
        /// <value>The order.</value>
        string Order{get;set;}

        /// <summary>
        /// Gets or sets the catalogue version of the component.
        /// </summary>
        /// <value>The version.</value>
        string Version{get;set;}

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
        /// Gets or sets the data template GroupID.
        /// </summary>
        /// <value>The data template GroupID.</value>
        Guid DataTemplateGroupID { get; set; }
    }
}
