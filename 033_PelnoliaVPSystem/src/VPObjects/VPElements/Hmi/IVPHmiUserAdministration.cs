/*
 * Manages an observable user list next to a MaxNumberOfUsers value, encrypts a password for a user
 * name, and builds webserver user-info and security configuration strings either one at a time or
 * together through two out parameters. Init and Exchange take the same VPItemDataConfiguration
 * type as IVPHmiConfiguration does.
 */
using System.Collections.ObjectModel;
using Pelnolia.VPSystem.Security;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;

namespace Pelnolia.VPSystem.VPObjects.VPElements.Hmi
{
    public interface IVPHmiUserAdministration
    {
        ObservableCollection<IVPHmiUser> Users { get; }
        int MaxNumberOfUsers { get; }

        IVPHmiUser AddUser(string name);

        void RemoveUser(IVPHmiUser user);

        string EncryptPasswort(string userName, string password);
        string CreateWebServerUserInfoConfig();
        string CreateWebServerSecurityConfig();

        void CreateWebServerConfig(out string userinfoCfg, out string securityCfg);
        void Exchange(VPItemDataConfiguration configurations);
        void Init(VPItemDataConfiguration dbConfigs);
    }
}
