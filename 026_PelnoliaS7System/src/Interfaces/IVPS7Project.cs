using System.Collections.Generic;
using Pelnolia.BuildEnvironment.Contracts;
using Pelnolia.BuildEnvironment.Contracts.BuildManagement;
using Pelnolia.S7System.S7Block;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPManagement.CompilerManagement;
using Pelnolia.VPSystem.VPManagement.OutputManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPFolders;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// Project root that brings together code units, symbols, compilers, consistency checks and the
    /// reference list.
    /// </summary>
    public interface IVPS7Project : IElemS7Project, IElementConfiguration, IVPExchangeable, IVPS7CompilerOwner,
                                    IVPS7DisassemblerOwner, IVPS7BlockStatusSettingsProvider, Pelnolia.VPSystem.VPTypes.Interfaces.IVPGlobalEventCacheOwner
    {
        /// <summary>
        /// Gets the item owner.
        /// </summary>
        IVPItem ItemOwner { get; }

        /// <summary>
        /// Gets the code units folder to store source code items.
        /// </summary>
        /// <value>
        /// The code units.
        /// </value>
        IVPCodeUnits GetCodeUnits { get; }

        /// <summary>
        /// Gets the code units folder to store source code items.
        /// </summary>
        /// <value>
        /// The code units.
        /// </value>
        IEnumerable<IVPCodeUnits> CodeUnitFolders { get; }

        /// <summary>
        /// All libraries
        /// </summary>
        IEnumerable<IVPFolderOwner> LibrariesFolders { get; }

        /// <summary>
        /// Gets all watch tables in the project.
        /// </summary>
        IEnumerable<IVPFolderOwner> WatchTableFolders { get; }

        /// <summary>
        /// Gets all watch tables in the project.
        /// </summary>
        IEnumerable<IVPFolderOwner> GlobalSymbolTableFolders { get; }

        /// <summary>
        /// Gets the symbolic cache.
        /// </summary>
        IVPSymbolicCache SymbolicCache { get; }

        /// <summary>
        /// Gets the consistency engine.
        /// </summary>
        /// <value>
        /// The consistency engine.
        /// </value>
        IVPConsistencyEngine ConsistencyEngine { get; }

        /// <summary>
        /// An instance of local symbol cache vor complete program.
        /// </summary>
        IVPSymbolicCache SymbolicCacheInstance { get; }

        /// <summary>
        /// Gets the reference list.
        /// </summary>
        /// <value>
        /// The reference list.
        /// </value>
        IVPS7ReferenceList ReferenceList { get; }

        /// <summary>
        /// List of assignments made to operands in the project.
        /// </summary>
        IVPAssignmentList AssignmentList { get; }

        /// <summary>
        /// Gets or sets a value indicating whether [suspend compiler registration].
        /// </summary>
        /// <value>
        /// <c>true</c> if [suspend compiler registration]; otherwise, <c>false</c>.
        /// </value>
        bool SuspendCompilerRegistration { get; set; }

        /// <summary>
        /// Result of the last compile run.
        /// </summary>
        bool IsCompileSuccess { get; set; }

        /// <summary>
        /// Variable source used for editor completion.
        /// </summary>
        IVPIntelliPromptVariableCollector IntelliPromptSource { get; }

        /// <summary>
        /// Variables collected from the symbol tables.
        /// </summary>
        IVPS7ProjectVariableCollector SymbolVariableCollectorSource { get; }

        /// <summary>
        /// Passes project change notifications on to listeners.
        /// </summary>
        IVPProjectChangedMediator ProjectChangedMediator { get; }

        /// <summary>
        /// Settable so the address mediator can be replaced.
        /// </summary>
        IVPVariablesAddressMediator VariablesAddressMediator { get; set; }

        /// <summary>
        /// Registers every code unit of the given block type with the compiler.
        /// </summary>
        bool RegisterCodeUnits(EVPBlockTypes type);

        /// <summary>
        /// Registers a single block with the compiler.
        /// </summary>
        bool RegisterCodeUnit(S7Block.S7Block s7Block);

        /// <summary>
        /// Async form of RegisterCodeUnit.
        /// </summary>
        System.Threading.Tasks.Task<bool> RegisterCodeUnitAsync(S7Block.S7Block s7Block);

        /// <summary>
        /// Compiles one block and returns whether it succeeded.
        /// </summary>
        bool Compile(S7Block.S7Block s7Block);

        /// <summary>
        /// Removes the block from the compiler cache so it is not used again.
        /// </summary>
        void RemoveFromCompilerCache(S7Block.S7Block s7Block);

        /// <summary>
        /// Adds the given folder to the library.
        /// </summary>
        void AddToLibrary(IVPItem folder);

        /// <summary>
        /// Looks up a block by its type and number.
        /// </summary>
        IVPCodeUnit GetBlock(EVPBlockTypes blockType, ushort blockNumber);

        /// <summary>
        /// Gets the symbol manager instance used for SCL.
        /// </summary>
        IVPSymbolManager SymbolManagerSclInstance();

        /// <summary>
        /// Library code units loaded into the IEC library cache.
        /// </summary>
        IList<IVPCodeUnit> SystemLibraryIec { get; }

        /// <summary>
        /// Gets the manager to syntax check service STL.
        /// </summary>
        /// <value>
        /// The syntax check service stl.
        /// </value>
        IVPBuildEnvironmentServiceManager<IVPStlSyntaxCheckService> SyntaxCheckServiceManager { get; }

        /// <summary>
        /// Gets the manager to compiler service STL.
        /// </summary>
        /// <value>
        /// The compiler service STL.
        /// </value>
        IVPBuildEnvironmentServiceManager<IVPStlCompilerService> CompilerServiceManager { get; }

        /// <summary>
        /// Gets or sets the camconfiguration.
        /// </summary>
        /// <value>
        /// The camconfiguration.
        /// </value>
        IVPMcCamConfiguration CamConfiguration { get; }

        /// <summary>
        /// Takes the system block from the catalog without copying it into the project.
        /// </summary>
        S7Block.S7Block GetSystemBlockInstanceFromCatalog(EVPBlockTypes blockType, int blockinstance);

        /// <summary>
        /// Removes the item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        bool RemoveItem(IVPItem item);
    }
}
