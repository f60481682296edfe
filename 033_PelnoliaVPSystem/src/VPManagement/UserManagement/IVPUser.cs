/*
 * Domain-level user with name, ids, description, password settings as separate properties, and a
 * function account and a security account.
 */
using System;

namespace Pelnolia.VPSystem.VPManagement.UserManagement
{
    public interface IVPUser : IVPCreatableDataSourceObject, IVPWriteableObject, IVPReadableObject
    {
        IVPDescriptionInfo Description { get; set; }
        string FullName { get; set; }

        Guid Id { get; set; }

        /// <summary>
        /// Read-only, so deletion cannot be set through this interface.
        /// </summary>
        bool IsDeleted { get; }

        int Link { get; set; }

        string Name { get; set; }

        string Password { get; set; }

        bool PasswordChangeableByUser { get; set; }

        bool PasswordChangeByNextLogin { get; set; }

        DateTime PasswordExpirationDate { get; set; }

        bool PasswordExpire { get; set; }

        int PasswordVersion { get; set; }

        string PersonalNumber { get; set; }

        /// <summary>
        /// Redeclares object.ToString as part of the contract; every class already has one.
        /// </summary>
        string ToString();

        IVPUserAccount UserFunctionAccount { get; set; }

        IVPUserAccount UserSecurityAccount { get; set; }
    }
}
