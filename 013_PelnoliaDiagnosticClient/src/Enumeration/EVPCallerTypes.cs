namespace Pelnolia.Diagnostic.Client.Enumeration
{
    /// <summary>
    /// Kinds of caller processes.
    /// </summary>
    public enum EVPCallerTypes
    {
        /// <summary>
        /// Chosen by the provider for each host type; the factory switches on these values.
        /// </summary>
        CommunicationServer = 0,
        OnlineController = 1,
    }
}
