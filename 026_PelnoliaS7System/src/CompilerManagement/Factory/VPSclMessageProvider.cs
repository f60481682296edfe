/*
 * Gives the SCL compiler's message definitions for a language through a singleton with two
 * indexers, one taking a language item and one a numeric key, both ending in the static loader
 * call.
 */
using System.Text;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.S7System.Types;

namespace Pelnolia.S7System.CompilerManagement.Factory
{
    public class VPSclMessageProvider
    {
        #region Indexer

        public StringBuilder this[VPLanguageItem language]
        {
            get
            {
                // A null language item yields a new empty builder instead of a lookup.
                return (language == null)
                    ? new StringBuilder()
                    : ErrorMessages(language.Key);
            }
        }

        public StringBuilder this[int language]
        {
            get { return ErrorMessages(language); }
        }

        #endregion Indexer

        public static VPSclMessageProvider Instance = new VPSclMessageProvider();

        private VPSclMessageProvider() { }

        #region Operation

        public static StringBuilder ErrorMessages(int language)
        {
          return VPSclCompilerMessageLoader.GetMessageDefinitions(language);
        }

        #endregion Operation
    }
}
