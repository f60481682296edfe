/*
 * Join row between one security role and one right: the two link columns hold the numbers, and the
 * two read-only navigation properties give the joined rows.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Pelnolia.VPSystem.VPManagement.DatabaseManagement
{
    public interface IVPTableUserMgmRole2Right: IVPCreatableMappingObject, IVPWriteableObject, IVPReadableObject
    {
        int id
        {
            get; set;
        }

		int right_link
		{
			get; set;
		}

		int role_link
		{
			get; set;
		}

        IVPTableUserMgmRight tblPelnoliaUserMgmRight
        {
            get;
        }

        IVPTableUserMgmSecurityRole tblPelnoliaUserMgmSecurityRole
        {
            get;
        }

		long tLastModified
		{
			get; set;
		}
    }
}
