/*
 * Checks whether a search text can be used for a block search. Empty text is accepted only when
 * the caller allows it, and normal mode accepts any text. Other modes run the text as a regular
 * expression against an empty editor document, and any exception means the text is invalid.
 */
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Searching;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
using Pelnolia.S7System.Enumeration;

namespace Pelnolia.S7System.S7Block.Search
{
    public class VPSearchTextValidator : IVPSearchTextValidator
    {
        #region member

        /// <summary>
        /// An empty text is enough because only the parsing of the pattern matters, not whether it
        /// finds a match.
        /// </summary>
        private readonly ITextSnapshot _emptySnapshot = new EditorDocument { Text = string.Empty }.CurrentSnapshot;

        private readonly ISearchOptions _searchOptions = new EditorSearchOptions
        {
            PatternProvider = SearchPatternProviders.RegularExpression,
            Scope = EditorSearchScope.Document
        };

        #endregion

        #region methods

        bool IVPSearchTextValidator.IsSearchTextValid(string searchText, EVPBlockSearchMode searchMode, bool allowEmptyOrNull)
        {
            if(searchText.NullAsEmpty().Length == 0)
            {
                return allowEmptyOrNull;
            }

            if(searchMode == EVPBlockSearchMode.Normal)
            {
                return true;
            }

            // Every call on this instance shares this options object, which keeps the last text
            // tried.
            _searchOptions.FindText = searchText;
            try
            {
                // Try to search, if no exceptions are thrown, the search text is valid.
                _emptySnapshot.FindNext(_searchOptions, 0, false);
                return true;
            }
// ReSharper disable EmptyGeneralCatchClause
            catch
// ReSharper restore EmptyGeneralCatchClause
            {
                return false;
            }
        }

        #endregion
    }
}
