/*
 * Lists the states a communication client can take, each with an explicit value from 0 to 10, so
 * every name keeps a fixed number.
 */
namespace Pelnolia.VPSystem.VPTypes.Enumeration.Communication
{
    /// <summary>
    /// Enumeration of all available client states.
    /// </summary>
    public enum EVPClientStates
    {
        Connecting = 0,
        ConnectingServer = 1,
        Connect = 2,
        ConnectServer = 3,
        Disconnect = 4,
        CyclicRead = 5,
        CyclicWrite = 6,
        SynchronRead = 7,
        SynchronWrite = 8,
        /// <summary>
        /// Server variants directly follow their plain state, as 9 and 10.
        /// </summary>
        Reconnect = 9,
        ReconnectServer = 10
    }
}
