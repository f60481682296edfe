/*
 * An HMI user view model with a name, a password, an encrypted password and a write-permission
 * flag, all settable and with property-change notification.
 */
using System.ComponentModel;
using System.Security;
using Pelnolia.VPSystem.Security;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Pelnolia.VPSystem.VPTypes.Observer;

namespace Pelnolia.VPSystem.VPObjects.VPElements.Hmi
{
    public interface IVPHmiUser : IVPViewModel, INotifyPropertyChanged
    {
        string Name { get; set; }
        string Password { get; set; }
        string EncryptedPassword { get; set; }
        bool HasWritePermission { get; set; }
    }
}
