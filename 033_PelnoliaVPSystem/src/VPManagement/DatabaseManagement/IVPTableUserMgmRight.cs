/*
 * Row shape of a single right, with name, guid, a short type code and a description held both as a
 * link number and as a navigation object.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Collections.Generic;

namespace Pelnolia.VPSystem.VPManagement.DatabaseManagement
{
    public interface IVPTableUserMgmRight: IVPCreatableMappingObject, IVPWriteableObject, IVPReadableObject
    {
        #region Data Member

		int description_link
		{
			get; set;
		}

		global::System.Guid guid
		{
			get; set;
		}

        int id
        {
            get; set;
        }

		string name
		{
			get; set;
		}

		long tLastModified
		{
			get; set;
		}

		short type
		{
			get; set;
		}

        #endregion

        #region Navigation Properties

        IVPTableDescription Description
        {
            get; set;
        }

        /// <summary>
        /// Rights are reached from profiles and from security roles through these two read-only
        /// lists of join rows.
        /// </summary>
        IList<IVPTableUserMgmProfile2Right> tblPelnoliaUserMgmProfile2Rights
        {
            get;
        }

        IList<IVPTableUserMgmRole2Right> tblPelnoliaUserMgmRole2Rights
        {
            get;
        }
    }

    #endregion
}
