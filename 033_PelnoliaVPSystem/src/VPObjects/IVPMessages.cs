namespace Pelnolia.VPSystem.VPObjects
{
    /// <summary>
    /// Provides sending of messages between items.
    /// </summary>
    public interface IVPMessages
    {
        /// <summary>
        /// Sends a message to all sub items.
        /// </summary>
        /// <param name="messageId">The message identifier.</param>
        void SendMessageToAllSubItems(uint messageId);

        /// <summary>
        /// Sends a message to the owner.
        /// </summary>
        /// <param name="messageId">The message identifier.</param>
        void SendMessageToOwner(uint messageId);
    }
}
