using System;

namespace Pelnolia.Diagnostic.Server.Contract.Types.Interfaces
{
    /// <summary>
    /// This gives a read-only view of a client's identity. Only LogOutTime can be set, because it
    /// is recorded after login.
    /// </summary>
    public interface IVPClientInfo
    {
        // Unique ID of an Client
        Guid Id { get; }

        // name of an client
        string Name { get; }

        // name of client type
        string TypeName { get; }

        // what an diagnostic client is going to do
        string Context { get; }

        // time when the client log in
        DateTime LogInTime { get; }

        // time when the client log out
        DateTime LogOutTime { get; set; }
    }
}
