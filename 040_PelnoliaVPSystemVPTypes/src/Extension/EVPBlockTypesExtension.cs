using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPTypes.Extension
{
    /// <summary>
    /// Conversions of <see cref="EVPBlockTypes"/>.
    /// </summary>
    public static class EVPBlockTypesExtension
    {
        /// <summary>
        /// Creates a new block type description of the given type.
        /// </summary>
        /// <param name="type">The block type.</param>
        /// <param name="isVBlock">True for the V variant of the block type.</param>
        public static IVPBlockType ToIVPBlockType(this EVPBlockTypes type, bool isVBlock = false)
        {
            return new VPBlockType { Type = type, IsVBlock = isVBlock };
        }

        private class VPBlockType : IVPBlockType
        {
            public EVPBlockTypes Type { get; set; }

            public bool IsVBlock { get; set; }
        }
    }
}
