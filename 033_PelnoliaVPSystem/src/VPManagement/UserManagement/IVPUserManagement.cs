/*
 * Entry point for user management: it exposes accounts and users, logs on by user object or by
 * name, looks users up, adds them and checks rights.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPManagement.UserManagement
{
    public interface IVPUserManagement
    {
        /// <summary>
        /// ObservableCollection, so bound views see added or removed accounts and users.
        /// </summary>
        ObservableCollection<IVPUserAccount> Accounts { get; }

        IVPUser CurrentUser { get; }

        ObservableCollection<IVPUser> Users { get; }

        IEnumerable<IVPUserAccount> FunctionAccounts { get; }
        IEnumerable<IVPUserAccount> SecurityAccounts { get; }

        #region Methods

        bool Init();

        /// <summary>
        /// Second Init overload that takes a connector id; both report success as a bool.
        /// </summary>
        bool Init(Guid connectorId);

        bool Login(IVPUser user, string password);

        bool Login(string user, string password);

        IVPUser GetUser(string username);
        IVPUser GetUser(Guid userid);

        void AddUser(IVPUser user);

        bool CheckPermission(EVPUserRightPermissionIdents right);

        /// <summary>
        /// The constraint admits IVPUser, IVPUserAccount and IVPUserRule, since each extends
        /// IVPCreatableDataSourceObject.
        /// </summary>
        TObject CreateObjectInstance<TObject>() where TObject : IVPCreatableDataSourceObject;

        #endregion Methods
    }
}
