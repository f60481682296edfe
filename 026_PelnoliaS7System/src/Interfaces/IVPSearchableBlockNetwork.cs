/*
 * Search contract for a single network: it finds the next match from a start position
 * asynchronously, can be made active and expanded within a timeout, highlights or clears a
 * position, and replaces text at a found result.
 */
using System.Threading;
using System.Threading.Tasks;
using Pelnolia.S7System.S7Block.Search;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.S7System.Interfaces
{
    public interface IVPSearchableBlockNetwork : IVPEditorPositionSerializer
    {
        // methods

        Task<VPBlockNetworkSearchResult> SearchNextAsync(IVPEditorPositionData startPositionData, IVPBlockSearchAndReplaceSettings searchAndReplaceSettings,
            CancellationToken cancellationToken, bool preventNegativeTextOffsetShiftForLastOffsetOnSearchUp);

        /// <summary>
        /// The boolean result reports the outcome; both the timeout and the cancellation token
        /// bound the wait.
        /// </summary>
        Task<bool> EnsureIsActiveAndExpandedAsync(System.TimeSpan timeout, CancellationToken cancellationToken);

        void ClearSelection();

        void HighlightPosition(IVPEditorPositionData editorPositionData, VPTextRange rangeToHighlight);

        bool ReplaceTextInToDocument(VPBlockNetworkSearchResult searchResult, string replacementText);
    }
}
