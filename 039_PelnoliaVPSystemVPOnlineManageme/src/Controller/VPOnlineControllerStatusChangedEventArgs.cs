using System;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPOnlineManagement.Controller
{
    /// <summary>
    /// A status change without further data.
    /// </summary>
    public class VPOnlineControllerStatusChangedEventArgs : EventArgs, IVPOnlineControllerChangedArg
    {
        public EVPComStatus ResponseStatus { get; }

        public VPOnlineControllerStatusChangedEventArgs(EVPComStatus status)
        {
            // The status is fixed at construction; handlers cannot change it.
            ResponseStatus = status;
        }
    }
}
