using System;

namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Common row data for stored objects. Id is the global key. DataLink and OwnerLink are integer
    /// links to the data header and the owner device. Timestamp is a long, while the provider's UTC
    /// stamp is an int.
    /// </summary>
    public interface IVPDataBaseInfo : IVPDescriptionInfo, IVPCreatableMappingObject
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>The id.</value>
        Guid Id{get;set;}

        /// <summary>
        /// Gets or sets the id for the LINK to the data header definition for this item information.
        /// </summary>
        /// <value>The links data id.</value>
        int DataLink{get;set;}

        /// <summary>
        /// Gets or sets the owner device link.
        /// </summary>
        /// <value>The owner device link.</value>
        int OwnerLink{get;set;}

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        string Name{get;set;}

        /// <summary>
        /// Gets or sets the group.
        /// </summary>
        /// <value>The group.</value>
        string Group{get;set;}

        /// <summary>
        /// Gets or sets the timestamp.
        /// </summary>
        /// <value>The timestamp.</value>
        long Timestamp {get;set;}
    }
}
