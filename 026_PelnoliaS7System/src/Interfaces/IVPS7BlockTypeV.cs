using Pelnolia.S7System.Enumeration;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// Block type that controls how retain memory is reported for the data block.
    /// </summary>
    public interface IVPS7BlockTypeV
    {
        /// <summary>
        /// If this flag is set, retain memory from BlockData is set as available when instances of the data block exists
        /// </summary>
        EVPMemoryUsageBehavior MemoryUsageBehavior { get; set; }
    }
}
