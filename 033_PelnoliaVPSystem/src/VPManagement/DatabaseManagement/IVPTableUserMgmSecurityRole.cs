/*
 * A security role is an account row that also exposes two read-only lists: its join rows to rights
 * and the users assigned to it.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Collections.Generic;

namespace Pelnolia.VPSystem.VPManagement.DatabaseManagement
{
    public interface IVPTableUserMgmSecurityRole: IVPTableUserMgmAccount, IVPCreatableMappingObject, IVPWriteableObject, IVPReadableObject
    {
        IList<IVPTableUserMgmRole2Right> UserRole2Rights
        {
            get;
        }

        IList<IVPTableUserMgmUser> Users
        {
            get;
        }
    }
}
