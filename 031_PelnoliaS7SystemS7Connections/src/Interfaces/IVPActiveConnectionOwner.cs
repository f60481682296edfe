/*
 * Exposes a settable view model for the currently active connection.
 */
namespace Pelnolia.S7System.S7Connections.Interfaces
{
    public interface IVPActiveConnectionOwner
    {
        IVPConnectionViewModel ActiveConnectionViewModel { get; set; }
    }
}
