using Pelnolia.S7System.Contracts.Variables;
using Pelnolia.S7System.CompilerManagement.Enumeration;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Block;
using Pelnolia.VPSystem.VPManagement.CompilerManagement;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.CompilerManagement.Arguments
{
    /// <summary>
    /// Arguments:
    /// Alle notwendigen Daten für den Compiler
    /// IsCachActive -> Cache
    /// </summary>
    public class VPCompilerRegisterArguments : VPCompilerBaseArguments, IVPCompileAsciiArgument
    {
        #region ++++++++++++ PROPERTIES ++++++++++++

        /// <summary>
        ///     The option AsciiSource represents the ascii
        ///     represenation of the source code  to compile.
        /// </summary>
        public string AsciiSource { get; set; }

        /// <summary>
        ///     Representiert den cache relevanten zustand dieses compiler
        ///     registerings.
        /// </summary>
        public bool ClearCacheReguiered { get; set; }

        #endregion

        #region ++++++++++++ CONSTRUCTORS ++++++++++++

        /// <summary>
        /// Every registration asks for the cache to be cleared unless the caller turns it off
        /// afterwards.
        /// </summary>
        public VPCompilerRegisterArguments(S7Block.S7Block block) : base(block, EVPCompilerAction.Register)
        {
            // Defaults to true, so existing cached results are discarded on each register call by
            // default.
            ClearCacheReguiered = true;
        }

        #endregion
    }
}
