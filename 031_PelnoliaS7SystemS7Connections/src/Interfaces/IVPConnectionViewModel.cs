/*
 * A connection view model that supplies menu commands and observes boolean notifications.
 */
using System;
using System.Collections.Generic;
using Pelnolia.VPSystem.VPManagement.CommandManagement;

namespace Pelnolia.S7System.S7Connections.Interfaces
{
    public interface IVPConnectionViewModel : IObserver<bool>
    {
        IEnumerable<IVPCommand> MenuItems { get; }
    }
}
