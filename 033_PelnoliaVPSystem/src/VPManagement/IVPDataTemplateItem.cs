namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Link row that ties a template to the component and element rows created from it. All four
    /// members are integer data links.
    /// </summary>
    public interface IVPDataTemplateItem : IVPCreatableMappingObject
    {
        /// <summary>
        /// Gets or sets the data link.
        /// </summary>
        /// <value>The data link.</value>
        int DataLink{get;set;}

        /// <summary>
        /// Gets or sets the template data link.
        /// </summary>
        /// <value>The template data link.</value>
        int TemplateDataLink{get;set;}

        /// <summary>
        /// Gets or sets the component data link.
        /// </summary>
        /// <value>The component data link.</value>
        int ComponentDataLink{get;set;}

        /// <summary>
        /// Gets or sets the element data link.
        /// </summary>
        /// <value>The element data link.</value>
        int ElementDataLink{get;set;}
    }
}
