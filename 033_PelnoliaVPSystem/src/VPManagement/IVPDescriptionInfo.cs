using System;

namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Description fields shared by every stored row: info id, link, tag, tag id, text and the time
    /// it was last modified.
    /// </summary>
    public interface IVPDescriptionInfo : IVPCreatableDataSourceObject
    {
        /// <summary>
        /// Gets or sets the inf o_ id.
        /// </summary>
        /// <value>The inf o_ id.</value>
        Guid InfoId{get;set;}

        /// <summary>
        /// Gets or sets the inf o_ link.
        /// </summary>
        /// <value>The inf o_ link.</value>
        int InfoLink{get;set;}

        /// <summary>
        /// Gets or sets the inf o_ tag.
        /// </summary>
        /// <value>The inf o_ tag.</value>
        string InfoTag { get; set; }

        /// <summary>
        /// Gets or sets the inf o_ tag id.
        /// </summary>
        /// <value>The inf o_ tag id.</value>
        int InfoTagId{get;set;}

        /// <summary>
        /// Gets or sets the inf o_ text.
        /// </summary>
        /// <value>The inf o_ text.</value>
        string InfoText{get;set;}

        /// <summary>
        /// Gets or sets the inf o_ modification.
        /// </summary>
        /// <value>The inf o_ modification.</value>
        DateTime InfoModification{get;set;}
    }
}
