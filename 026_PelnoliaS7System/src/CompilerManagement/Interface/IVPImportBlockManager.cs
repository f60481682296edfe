/*
 * Contract that initializes import handling from the imported blocks, their import errors and a
 * language manager, reporting success as a bool.
 */
using System.Collections.Generic;
using Pelnolia.BuildEnvironment.Contracts;
using Pelnolia.S7System.CompilerManagement.Errors;
using Pelnolia.VPSystem.VPManagement.Language;

namespace Pelnolia.S7System.CompilerManagement.Interface
{
    public interface IVPImportBlockManager
    {
        bool Initialize(IReadOnlyList<VPImportedBlock> importedBlocks, VPImportError[] importErrors, IVPLanguageManager langLoader);
    }
}
