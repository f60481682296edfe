/*
 * Declares a search and replace service that works on one IVPSearchableBlock at a time. The dialog
 * methods take the selected text, the block and two network flags, and the two continue methods
 * run asynchronously and return a VPBlockNetworkSearchResult. Events mark setup, start, finish,
 * cancel and reset, and the state is read through IsSearchInProgress, TargetBlock and
 * LastSearchResult.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Pelnolia.S7System.EventArguments;
using Pelnolia.S7System.S7Block.Search;

namespace Pelnolia.S7System.Interfaces
{
    public interface IVPBlockSearch
    {
        #region Events

        event EventHandler<VPSetupBlockSearchEventArgs> SetupSearch;

        event EventHandler<VPSetupBlockSearchEventArgs> SetupReplace;

        event EventHandler SearchStarted;

        event EventHandler SearchFinished;

        event EventHandler SearchReseted;

        event EventHandler Canceled;

        /// <summary>
        /// Uses its own delegate type VPCanResetEventHandler instead of the EventHandler pattern
        /// used by the other events.
        /// </summary>
        event VPCanResetEventHandler CanSearchReset;

        #endregion

        #region Properties

        IVPBlockSearchAndReplaceSettings Settings { get; }

        bool IsSearchInProgress { get; }

        IVPSearchableBlock TargetBlock { get; }

        VPBlockNetworkSearchResult LastSearchResult { get; }

        #endregion

        #region Methods

        void ShowSearchDialog(string selectedText, IVPSearchableBlock block, bool calledFromWithinANetwork, bool forceSearchInCurrentNetwork);

        void ShowReplaceDialog(string selectedText, IVPSearchableBlock block, bool calledFromWithinANetwork, bool forceSearchInCurrentNetwork);

        bool IsSearchAllowed(IVPSearchableBlock searchableBlock);

        bool IsContinueSearchAllowed(IVPSearchableBlock searchableBlock);

        /// <summary>
        /// Both arguments default to null, so a caller may continue with no arguments at all; what
        /// null means is left to the implementation.
        /// </summary>
        Task<VPBlockNetworkSearchResult> ContinueSearchAsync(IVPBlockSearchAndReplaceSettings searchAndReplaceSettings = null, CancellationTokenSource cancellationTokenSource = null);

        Task<VPBlockNetworkSearchResult> ContinueReplaceAsync(IVPBlockSearchAndReplaceSettings searchAndReplaceSettings = null, CancellationTokenSource cancellationTokenSource = null);

        /// <summary>
        /// Returns a Task of Boolean, so callers must await it to get the outcome of the cancel
        /// request.
        /// </summary>
        Task<Boolean> CancelSearchAsync();

        /// <summary>
        /// Takes the block explicitly, while ResetSearchStateForCurrentBlock takes only the
        /// optional settings.
        /// </summary>
        void ResetSearchState(IVPSearchableBlock block, IVPBlockSearchAndReplaceSettings currentSearchAndReplaceSettings = null);

        void ResetSearchStateForCurrentBlock(IVPBlockSearchAndReplaceSettings currentSearchAndReplaceSettings = null);

        Boolean AreSearchSettingsValid(IVPBlockSearchAndReplaceSettings searchAndReplaceSettings = null);

        #endregion
    }
}
