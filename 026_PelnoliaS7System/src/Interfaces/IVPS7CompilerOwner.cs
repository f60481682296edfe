using System.Collections.Generic;
using Pelnolia.BuildEnvironment.Contracts;
using Pelnolia.BuildEnvironment.Contracts.BuildManagement;
using Pelnolia.S7System.S7Block;
using Pelnolia.VPSystem.VPManagement.CompilerManagement;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPManagement.OutputManagement;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// Owner of the blocks that the compilers work on, with system and library imports.
    /// </summary>
    public interface IVPS7CompilerOwner : IVPCompileManagerOwner, IVPCompilerOwner
    {
        /// <summary>
        /// All blocks the compiler sees.
        /// </summary>
        IEnumerable<S7Block.S7Block> Blocks { get; }

        /// <summary>
        /// Set when the list from the library has to be built again.
        /// </summary>
        bool IecListGenerationRequired { get; set; }

        /// <summary>
        /// Set when symbols have to be generated again.
        /// </summary>
        bool SymbolGenerationRequired { get; set; }

        /// <summary>
        /// For execute compare engine interaction
        /// </summary>
        IVPProject OwnerProject { get; }

        /// <summary>
        /// Imports the most recent version of the specified system block type from
        /// index mapping into a copy stored within the project console
        /// </summary>
        /// <param name="blockType">Type of the block.</param>
        /// <param name="blockinstance">The block instance.</param>
        /// <param name="targetFolder">The target folder.</param>
        /// <returns></returns>
        S7Block.S7Block ImportSystemBlock(EVPBlockTypes blockType, int blockinstance,
                                          IVPCodeUnits targetFolder = null);

        /// <summary>
        /// Imports from global enterprise library (iec lib).
        /// </summary>
        /// <param name="blockinstance">The blockinstance.</param>
        /// <returns></returns>
        S7Block.S7Block ImportIecFunction(ushort blockinstance);

        /// <summary>
        /// Fills the library cache that ImportIecFunction reads.
        /// </summary>
        void InitializeIecLibraryCache();
    }
}
