/*
 * Row shape of a logon protocol entry: who logged on, from which computer and session, against
 * which auth server, with status, message code, and logon and logoff times.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Pelnolia.VPSystem.VPManagement.DatabaseManagement
{
    public interface IVPTableUserLogOnProtocol: IVPCreatableMappingObject, IVPWriteableObject, IVPReadableObject
    {
		string authServer
		{
			get; set;
		}

		string computer
		{
			get; set;
		}

        int id
        {
            get; set;
        }

        long LastModified
        {
            get;
            set;
        }

		int logoffTime
		{
			get; set;
		}

        int logonMsgCode
		{
			get; set;
		}

        short logonStatus
		{
			get; set;
		}

        int logonTime
		{
			get; set;
		}

		string session
		{
			get; set;
		}

		string user_fullname
		{
			get; set;
		}

		/// <summary>
		/// Unlike the int link columns in the other user tables, the link to the user here is a
		/// Guid.
		/// </summary>
		Guid userlink
		{
			get; set;
		}

		string username
		{
			get; set;
		}
    }
}
