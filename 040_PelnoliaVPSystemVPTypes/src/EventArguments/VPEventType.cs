namespace Pelnolia.VPSystem.VPTypes.EventArguments
{
    /// <summary>
    /// Message ids of events that an item hands down to its sub items with
    /// SendMessageToAllSubItems; they share the range 0 to 100 with the other item messages.
    /// </summary>
    public enum VPEventType : uint
    {
        /// <summary>
        /// The subnet of the communication interface changed.
        /// </summary>
        COMM_SUBNET_CHANGED = 11
    }
}
