using System.Collections.Generic;
using System.Linq;
using Pelnolia.S7System.CompilerManagement.Enumeration;
using Pelnolia.S7System.CompilerManagement.Errors;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.Languages;
using Pelnolia.S7System.S7Block;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CompilerManagement;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPManagement.OutputManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.CompilerManagement.Arguments
{
    /// <summary>
    /// Arguments:
    /// Alle notwendigen Daten für den Compiler
    /// IsCachActive -> Cache
    /// </summary>
    public class VPCompilerCompileArguments : VPCompilerBaseArguments
    {
        #region ++++++++++++ PROPERTIES ++++++++++++

        /// <summary>
        ///     The option UseCache represents the behavior
        ///     of the compiler call. If the property value
        ///     is false then the compiler don't reagard
        ///     cached less cached elements.
        /// </summary>
        public bool UseCache { get; set; }

        #endregion

        #region ++++++++++++ CONSTRUCTORS ++++++++++++

        /// <summary>
        /// Compile arguments default to ignoring the cache, so a caller must pass true to let
        /// cached elements be reused.
        /// </summary>
        public VPCompilerCompileArguments(S7Block.S7Block block, bool useCache = false) : base(block, EVPCompilerAction.Compile)
        {
            UseCache = useCache;
        }

        #endregion

        #region ++++++++++++ METHODS ++++++++++++

        /// <summary>
        /// Aktualisiert die Fehlerinformationen 
        /// </summary>
        public override bool FlushError()
        {
            // The base returns false for any action other than Compile or CompileScl, so the
            // block's error info is only filled for compile runs.
            if (base.FlushError())
            {
                // Only an error that is also an output entry carries sub-items; any other error
                // leaves the error info as the base set it.
                var ovm = Error as IVPOutputEntry;
                if (ovm != null)
                {
                    //S7CodeInfo Fehlerbild füllen
                    if (Source.ItemUI.ItemInfo.ErrorInfo.LanguageIndependentErrorNumbers.Any() == false)
                    {
                        //Add standard error number for language-independent representation of compile errors.
                        Source.ItemUI.ItemInfo.ErrorInfo.LanguageIndependentErrorNumbers.Add(20001024);
                    }
                    
                    // The text callback is set on every flush, so the block always resolves
                    // numbers through this instance's fallback text.
                    Source.ItemUI.ItemInfo.ErrorInfo.CreateLanguageIndependentErrorText = CreateLanguageIndependentErrorText;

                    // Each non-information sub-item overwrites Description, so only the last one
                    // stays visible and information entries never replace it.
                    foreach (var erroritem in ovm.SubItems.Where(subItem => subItem != null && subItem.ErrorType.ErrorType != EVPErrorTypes.Information))
                    {
                        Source.ItemUI.ItemInfo.ErrorInfo.Description = string.Format("\n{0} [{2}]\n{1}", erroritem.Message, erroritem.MessageDetail, erroritem.ErrorCode);
                    }

                    // A warning on either the error itself or any sub-item marks the block, and
                    // this flag is only ever set here, never cleared.
                    if (ErrorType == EVPErrorTypes.Warning ||
                        ovm.SubItems.Any(subItem => subItem != null && subItem.ErrorType.ErrorType == EVPErrorTypes.Warning))
                    {
                        Source.HasCompileWarning = true;
                    }
                }
            }
            // Returns true even when the base returned false, so callers cannot tell from the
            // result whether anything was written.
            return true;
        }

        /// <summary>
        /// Only the first number in the list is turned into text; an empty list gives an empty
        /// string.
        /// </summary>
        private string CreateLanguageIndependentErrorText(List<int> arg)
        {
            // The fallback text is passed along so that a number with no standard message still
            // yields readable text instead of a missing-key entry.
            if (arg.Count > 0)
            {
                // The unknown error number is an MsgId and probably not defined as standard message, 
                // an additional Errorstring as fallback is necessary to avoid Log entries of missing key errors.
                return VPS7SystemLanguageManager.Instance.GetText(arg[0],
                    string.Format(VPS7SystemLanguageManager.Instance.GetText(20001037, "@Unbekannte Fehlernummer. {0}"), arg[0]));
            }
            return string.Empty;
        }

        #endregion
    }
}
