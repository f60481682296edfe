/*
 * Row shape of a user's password record, with flags for expiry and forced or user-made changes,
 * plus a version and the owning user's link number.
 */
using System.Data.Linq.Mapping;
using System.Data.Linq;

namespace Pelnolia.VPSystem.VPManagement.DatabaseManagement
{
    public interface IVPTableUserMgmPassword: IVPCreatableMappingObject, IVPWriteableObject, IVPReadableObject
    {
		bool changeableByUser
		{
			get; set;
		}

		bool changeByNextLogin
		{
			get; set;
		}

		bool expire
		{
			get; set;
		}

        int id
        {
            get; set;
        }

		/// <summary>
		/// Stored as System.Data.Linq.Binary, a byte sequence, not as text.
		/// </summary>
		System.Data.Linq.Binary password
		{
			get; set;
		}

		long tExpirationDate
		{
			get; set;
		}

		long tLastModified
		{
			get; set;
		}

		int user_link
		{
			get; set;
		}

		int version
		{
			get; set;
		}

        /// <summary>
        /// Read-only, unlike every other member of this row.
        /// </summary>
        uint ObjectDataContext
        {
            get;
        }
    }
}
