using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPTypes.Interfaces
{
    /// <summary>
    /// Interface specifies the basic characteristics of a block file
    /// </summary>
    public interface IVPBlockType
    {
        /// <summary>
        /// Gets or sets the type of the block.
        /// </summary>
        /// <value>The type.</value>
        EVPBlockTypes Type { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is v block.
        /// </summary>
        /// <value><c>true</c> if this instance is v block; otherwise, <c>false</c>.</value>
        bool IsVBlock { get; set; }
    }
}
