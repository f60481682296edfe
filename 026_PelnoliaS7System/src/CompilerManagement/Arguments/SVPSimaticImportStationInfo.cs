using System.Linq;
using Pelnolia.BuildEnvironment.Contracts;
using Pelnolia.S7System.CompilerManagement.Enumeration;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.S7System.CompilerManagement.Arguments
{
    /// <summary>
    /// Summary of one station read during import: block counts per type, symbol table and memory
    /// sizes.
    /// </summary>
    public struct SVPSimaticImportStationInfo
    {
        public int Number { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Abbreviation for Organization Blocks.
        /// </summary>
        public int ObCount { get; set; }

        /// <summary>
        /// Abbreviation for Function Blocks.
        /// </summary>
        public int FbCount { get; set; }

        /// <summary>
        /// Abbreviation for Function (Procedural Blocks that can be called from programs or function blocks.
        /// </summary>
        public int FcCount { get; set; }

        /// <summary>
        /// Abbreviation for Data Block (Procedural blocks that allocate memory for variables of linear blocks).
        /// </summary>
        public int DbCount { get; set; }

        /// <summary>
        /// Abbreviation for System Functions (Procedural blocks that can be called within a program ).
        /// </summary>
        public int SfcCount { get; set; }

        /// <summary>
        /// Abbreviation for System Function Blocks (Function blocks which can be called within a program).
        /// </summary>
        public int SfbCount { get; set; }

        /// <summary>
        /// Abbreviation for System Data Block (Procedural block that allocates memory for system variables).
        /// </summary>
        public int SdbCount { get; set; }

        /// <summary>
        /// Abbreviation for User-defined data type descriptions.
        /// </summary>
        public int UdtCount { get; set; }

        /// <summary>
        /// Name of the symbol table of the station.
        /// </summary>
        public string SymbolicTable { get; set; }
        /// <summary>
        /// Total size of RAM and of load memory as reported by the import.
        /// </summary>
        public int TotalSizeRam { get; set; }
        public int TotalSizeLoadMemory { get; set; }
    }
}
