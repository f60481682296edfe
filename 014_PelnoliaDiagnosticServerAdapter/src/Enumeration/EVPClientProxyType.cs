namespace Pelnolia.Diagnostic.Server.Adapter.Enumeration
{
    public enum EVPClientProxyType
    {
        CommunicationServer,    // for communication diagnostic
        /// <summary>
        /// Has no proxy; the factory returns null for it.
        /// </summary>
        MoreToBeDefine,   // not use
    }
}
