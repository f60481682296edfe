/*
 * Checks a search text against a search mode, where empty or null input is optionally allowed.
 */
using Pelnolia.S7System.Enumeration;

namespace Pelnolia.S7System.S7Block.Search
{
    public interface IVPSearchTextValidator
    {
        #region functions

        bool IsSearchTextValid(string searchText, EVPBlockSearchMode searchMode, bool allowEmptyOrNull = false);

        #endregion
    }
}
