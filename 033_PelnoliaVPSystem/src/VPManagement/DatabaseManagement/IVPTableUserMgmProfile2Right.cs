/*
 * Join row between one profile and one right: the two link columns hold the numbers, and the two
 * read-only navigation properties give the joined rows.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Pelnolia.VPSystem.VPManagement.DatabaseManagement
{
    public interface IVPTableUserMgmProfile2Right: IVPCreatableMappingObject, IVPWriteableObject, IVPReadableObject
    {
        int id
        {
            get; set;
        }

		int profile_link
		{
			get; set;
		}

		int right_link
		{
			get; set;
		}

        IVPTableUserMgmProfile tblPelnoliaUserMgmProfile
        {
            get;
        }

        IVPTableUserMgmRight tblPelnoliaUserMgmRight
        {
            get;
        }

		long tLastModified
		{
			get; set;
		}
    }
}
