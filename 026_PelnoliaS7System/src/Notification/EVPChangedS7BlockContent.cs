using Pelnolia.S7System.EventArguments;

namespace Pelnolia.S7System.Notification
{
    /// <summary>
    /// Enumeration marking the type of change to an <see cref="IVPS7BlockContainer"/> implementation. 
    /// </summary>
    public enum EVPChangedS7BlockContent
    {
        /// <summary>
        /// Kind of change raised by a block container.
        /// </summary>
        BlockRemoved,
        /// <summary>
        /// A new block was added.
        /// </summary>
        BlockAdded,
        /// <summary>
        /// An existing block was replaced by one with the same name.
        /// </summary>
        BlockOverwritten,
        /// <summary>
        /// A block kept its content but got a new name.
        /// </summary>
        BlockRenamed
    }
}
