/*
 * Holds the state of a block search-and-replace run: texts, scope, mode, direction, match options,
 * an internal selection option, and separate search and replace text histories.
 */
using System.Collections.Generic;
using Pelnolia.S7System.Enumeration;

namespace Pelnolia.S7System.S7Block.Search
{
    public interface IVPBlockSearchAndReplaceSettings
    {
        string SearchText { get; set; }
        string ReplaceText { get; set; }
        bool IsReplaceAll { get; set; }
        bool IsFirstSearchRunInNetwork { get; set; }

        EVPBlockSearchScope SearchScope { get; set; }
        EVPBlockSearchMode SearchMode { get; set; }
        EVPBlockSearchDirection SearchDirection { get; set; }

        bool IsMatchWholeWord { get; set; }
        bool IsMatchCase { get; set; }

        EVPSearchOptionInternal SearchOptionInternal { get; set; }

        List<string> SearchTextHistory { get; }
        List<string> ReplaceTextHistory { get; }
        /// <summary>
        /// isSearch chooses which history gets the text; a null maximum leaves the limit to the
        /// implementation.
        /// </summary>
        void AddTextToHistory(bool isSearch, string text, uint? maxNumberOfTextsInHistory = null);
    }
}
