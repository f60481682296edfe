/*
 * Row shape shared by profiles and security roles, which both extend it; the description is held
 * twice, as the description_link number and as the Description navigation object.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Pelnolia.VPSystem.VPManagement.DatabaseManagement
{
    public interface IVPTableUserMgmAccount: IVPCreatableMappingObject, IVPWriteableObject, IVPReadableObject
    {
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

        IVPTableDescription Description
		{
			get; set;
		}

		long tLastModified
		{
			get; set;
		}
    }
}
