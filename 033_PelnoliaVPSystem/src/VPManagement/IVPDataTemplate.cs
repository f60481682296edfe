using System;

namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Component that is also a template. TemplateID is the template's global id, TemplateDataLink
    /// the link to its base template, and TemplateOwner its owner. TemplateTimeStamp is a long,
    /// like Timestamp. The TemplateInfo fields repeat the description info fields for the template
    /// itself: id, link, tag, tag id and text.
    /// </summary>
    public interface IVPDataTemplate : IVPDataComponent
    {
        /// <summary>
        /// Gets or sets the template unique id.
        /// </summary>
        /// <value>The template ID.</value>
        Guid TemplateID{get;set;}

        /// <summary>
        /// Gets or sets the base template for this item.
        /// </summary>
        /// <value>The template data link.</value>
        int TemplateDataLink{get;set;}

        /// <summary>
        /// Gets or sets the template owner.
        /// </summary>
        /// <value>The template owner.</value>
        int TemplateOwner{get;set;}

        /// <summary>
        /// Gets or sets the name of the underlying template.
        /// </summary>
        /// <value>The name of the template.</value>
        string TemplateName{get;set;}

        /// <summary>
        /// Gets or sets the template stamp.
        /// </summary>
        /// <value>The template time stamp.</value>
        long TemplateTimeStamp{get;set;}

        /// <summary>
        /// Gets or sets the template information ID.
        /// </summary>
        /// <value>The template information id.</value>
        Guid TemplateInfoId{get;set;}

        /// <summary>
        /// Gets or sets the template information link.
        /// </summary>
        /// <value>The template information link.</value>
        int TemplateInfoLink{get;set;}

        /// <summary>
        /// Gets or sets the template information tag.
        /// </summary>
        /// <value>The template information tag.</value>
        string TemplateInfoTag{get;set;}

        /// <summary>
        /// Gets or sets the template information tag id.
        /// </summary>
        /// <value>The template information tag id.</value>
        int TemplateInfoTagId{get;set;}

        /// <summary>
        /// Gets or sets the template information text.
        /// </summary>
        /// <value>The template information text.</value>
        string TemplateInfoText{get;set;}
    }
}
