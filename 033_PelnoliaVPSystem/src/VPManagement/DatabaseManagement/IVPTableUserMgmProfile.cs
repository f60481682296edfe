/*
 * A profile is an account row that also exposes two read-only lists: its join rows to rights and
 * the users that belong to it.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Collections.Generic;

namespace Pelnolia.VPSystem.VPManagement.DatabaseManagement
{
    public interface IVPTableUserMgmProfile: IVPTableUserMgmAccount, IVPCreatableMappingObject, IVPWriteableObject, IVPReadableObject
    {

        IList<IVPTableUserMgmProfile2Right> UserProfile2Rights
        {
            get;
        }

        IList<IVPTableUserMgmUser> Users
        {
            get;
        }
    }
}
