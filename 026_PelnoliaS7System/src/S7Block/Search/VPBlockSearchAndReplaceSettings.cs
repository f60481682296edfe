/*
 * Holds the options for a block search-and-replace run, plus histories of entered search and
 * replace texts with the newest first. AddTextToHistory chooses a history by its flag and trims it
 * to an optional maximum before inserting. Clone copies the settings and gives the copy its own
 * histories.
 */
using System.Collections.Generic;

using Pelnolia.S7System.Enumeration;

namespace Pelnolia.S7System.S7Block.Search
{
    public class VPBlockSearchAndReplaceSettings : IVPBlockSearchAndReplaceSettings
    {
        #region properties

        public string SearchText { get; set; }

        public string ReplaceText { get; set; }

        public bool IsReplaceAll { get; set; }

        public bool IsFirstSearchRunInNetwork { get; set; }

        public List<string> SearchTextHistory { get; private set; } = new List<string>();

        public List<string> ReplaceTextHistory { get; private set; } = new List<string>();

        public EVPBlockSearchScope SearchScope { get; set; }
        
        public EVPBlockSearchMode SearchMode { get; set; }

        public EVPBlockSearchDirection SearchDirection { get; set; }

        public bool IsMatchWholeWord { get; set; }

        public bool IsMatchCase { get; set; }

        public EVPSearchOptionInternal SearchOptionInternal { get; set; }

        #endregion

        #region methods

        /// <summary>
        /// Without a maximum, the history grows without limit. The same text can appear more than
        /// once because duplicates are not checked.
        /// </summary>
        public void AddTextToHistory(bool isSearch, string text, uint? maxNumberOfTextsInHistory = null)
        {
            if(isSearch)
            {
                AddSearchTextToHistory(text, maxNumberOfTextsInHistory);
                return;
            }

            AddReplaceTextToHistory(text, maxNumberOfTextsInHistory);
        }


        private void AddSearchTextToHistory(string searchText, uint? maxNumberOfTextsInHistory = null)
        {
            // Trimming starts only when Count is above max + 1, and it keeps max - 1 entries so
            // the insert brings the list to max. For example, with max 5 and Count 7,
            // RemoveRange(4, 3) leaves 4 and the insert makes 5. With Count 6 no trim happens and
            // the list grows to 7.
            if(maxNumberOfTextsInHistory != null && (SearchTextHistory.Count > (maxNumberOfTextsInHistory + 1)))
            {
                SearchTextHistory.RemoveRange((int)(maxNumberOfTextsInHistory - 1), SearchTextHistory.Count - (int)(maxNumberOfTextsInHistory - 1));
            }

            SearchTextHistory.Insert(0, searchText);
        }

        private void AddReplaceTextToHistory(string replaceText, uint? maxNumberOfTextsInHistory = null)
        {
            // Uses the same trimming rule as the search history.
            if(maxNumberOfTextsInHistory != null && (ReplaceTextHistory.Count > (maxNumberOfTextsInHistory + 1)))
            {
                ReplaceTextHistory.RemoveRange((int)(maxNumberOfTextsInHistory - 1), ReplaceTextHistory.Count - (int)(maxNumberOfTextsInHistory - 1));
            }

            ReplaceTextHistory.Insert(0, replaceText);
        }


        public VPBlockSearchAndReplaceSettings Clone()
        {
            // MemberwiseClone would share the history lists, so new lists are filled to keep later
            // additions on one object from showing in the other.
            var clone = (VPBlockSearchAndReplaceSettings)MemberwiseClone();
            clone.SearchTextHistory = new List<string>();
            clone.SearchTextHistory.AddRange(SearchTextHistory);

            clone.ReplaceTextHistory = new List<string>();
            clone.ReplaceTextHistory.AddRange(ReplaceTextHistory);

            return clone;
        }
        #endregion
    }
}
