namespace Pelnolia.VPSystem.VPTypes.Commands
{
    /// <summary>
    /// Message ids that an item hands down to its sub items with SendMessageToAllSubItems. The ids
    /// share one range with the other item messages (0 to 100), so each value must stay unique
    /// there.
    /// </summary>
    public enum EVPObjectCommand : uint
    {
        /// <summary>
        /// The sub item reads its device specific data (addresses) and registers itself.
        /// </summary>
        ReadDeviceSpecificData = 10
    }
}
