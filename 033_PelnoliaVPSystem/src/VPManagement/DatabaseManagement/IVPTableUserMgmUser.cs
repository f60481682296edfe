/*
 * Row shape of a user, holding link numbers to password, profile, security and description rows
 * next to the navigation objects for them, plus creation, deletion and change times.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Pelnolia.VPSystem.VPManagement.DatabaseManagement
{
    public interface IVPTableUserMgmUser: IVPCreatableMappingObject, IVPWriteableObject, IVPReadableObject
    {
		/// <summary>
		/// The deleted marker is a short rather than a bool; tDeleted holds the matching time.
		/// </summary>
		short bDeleted
		{
			get; set;
		}

		int description_link
		{
			get; set;
		}

		string full_name
		{
			get; set;
		}

		System.Guid guid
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

		int password_link
		{
			get; set;
		}

		string personal_number
		{
			get; set;
		}

		int profile_link
		{
			get; set;
		}

		int security_link
		{
			get; set;
		}

        IVPTableUserMgmPassword UserPassword
		{
			get; set;
		}

        /// <summary>
        /// Both role properties are typed as the account row that profiles and security roles
        /// extend, so either kind fits either property.
        /// </summary>
        IVPTableUserMgmAccount UserFunctionRole
        {
            get; set;
        }

        IVPTableUserMgmAccount UserSecurityRole
        {
            get; set;
        }

        IVPTableDescription Description
        {
            get; set;
        }

		long tCreated
		{
			get; set;
		}

		long tDeleted
		{
			get; set;
		}

		long tLastModified
		{
			get; set;
		}
    }
}
