/*
 * Runs find and replace through the networks of one searchable block. The shared instance tracks a
 * target block, the network and editor position where searching began, and a history of matches.
 * The Show*Dialog methods reset that state for a block, open the pane and raise the setup events.
 * The Continue*Async methods walk the networks one after another, wrapping at either end, and
 * report each match, a return to an earlier match, or no match as status messages. A non-null
 * cancellation source marks a search as running. ResetSearchState, which also runs when the active
 * plugin changes, is the single point where state is replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Pelnolia.S7System.Interfaces;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.DialogFactory;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.EventArguments;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPPlugins;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Extension;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.S7Block.Search
{
  public class VPBlockSearch : IVPBlockSearch
  {
    /// <summary>
    /// Built with the parameterless constructor the first time Instance is read, so every user of
    /// Instance shares one object wired to the global managers.
    /// </summary>
    private static readonly Lazy<IVPBlockSearch> SearchInstance = new Lazy<IVPBlockSearch>(() => new VPBlockSearch());
    private IVPBlockSearchAndReplaceSettings _settings;
    private IVPSearchableBlockNetwork _searchStartingNetwork;
    private IVPEditorPositionData _searchStartingEditorPosition;
    /// <summary>
    /// Backing field for CancellationTokenSource; its being non-null is what IsSearchInProgress
    /// reports.
    /// </summary>
    private CancellationTokenSource _cancellationTokenSource;


    public VPBlockSearch() : this(VPDynamicEventManager.Instance, VPBindingManager.Instance.ModelViewManager.ApplicationManager,
                                  VPWait.Instance, new VPMessageBoxService(), new VPProjectStatusMessageService(),
                                  VPGlobalLanguageManager.Instance, new VPSearchTextValidator())
    {
    }
    /// <summary>
    /// Every dependency is required and a null one throws ArgumentNullException. The last step
    /// registers OnActivePluginChanged, so a switch of the active plugin resets the search for the
    /// new plugin's block. The cast to IVPGlobalEventCacheOwner throws if the application manager
    /// does not implement it.
    /// </summary>
    public VPBlockSearch(IVPDynamicEventManager eventManager,
      IVPApplicationManager applicationManager,
      IVPWait wait,
      IVPMessageService messageBoxService,
      IVPMessageService projectStatusMessageService,
      IVPLanguageManager languageManager,
      IVPSearchTextValidator searchTextValidator)
    {
      if (eventManager == null)
        throw new ArgumentNullException(nameof(eventManager));
      if (applicationManager == null)
        throw new ArgumentNullException(nameof(applicationManager));
      if (wait == null)
        throw new ArgumentNullException(nameof(wait));
      if (messageBoxService == null)
        throw new ArgumentNullException(nameof(messageBoxService));
      if (projectStatusMessageService == null)
        throw new ArgumentNullException(nameof(projectStatusMessageService));
      if (languageManager == null)
        throw new ArgumentNullException(nameof(languageManager));
      if (searchTextValidator == null)
        throw new ArgumentNullException(nameof(searchTextValidator));

      DynamicEventManager = eventManager;
      ApplicationManager = applicationManager;
      Wait = wait;
      MessageBoxService = messageBoxService;
      ProjectStatusMessageService = projectStatusMessageService;
      LanguageManager = languageManager;
      SearchTextValidator = searchTextValidator;
      DynamicEventManager.RegisterHandler<VPValueChangedEventArgs<IVPPlugin>>((IVPGlobalEventCacheOwner)ApplicationManager, "{9f6662ca-8697-47ff-b2de-c02f30b16c59}", OnActivePluginChanged);
    }
    private IVPDynamicEventManager DynamicEventManager { get; }
    private IVPApplicationManager ApplicationManager { get; }
    public event EventHandler<VPSetupBlockSearchEventArgs> SetupSearch;
    public event EventHandler<VPSetupBlockSearchEventArgs> SetupReplace;
    public event EventHandler SearchStarted;
    public event EventHandler SearchFinished;
    public event EventHandler SearchReseted;
    public event EventHandler Canceled;
    public event VPCanResetEventHandler CanSearchReset;

    public IVPSearchableBlock TargetBlock { get; private set; }
    public static IVPBlockSearch Instance => SearchInstance.Value;

    /// <summary>
    /// Created on first read and then changed in place by ApplySearchSettings, so all callers see
    /// the same settings object.
    /// </summary>
    public IVPBlockSearchAndReplaceSettings Settings => _settings ?? (_settings = GetDefaultSearchSettings());
    public bool IsSearchInProgress => CancellationTokenSource != null;
    public VPBlockNetworkSearchResult LastSearchResult { get; private set; }
    /// <summary>
    /// Matches in the order they were found. The last entry is where the next continue starts, and
    /// finding an equal position again ends the cycle.
    /// </summary>
    private List<VPBlockNetworkSearchResult> SearchResultHistory { get; } = new List<VPBlockNetworkSearchResult>();

    private CancellationTokenSource CancellationTokenSource
    {
      get => _cancellationTokenSource;
      set
      {
        // Assigning the same value raises nothing. The field is set before the events are raised,
        // so handlers already see the new IsSearchInProgress.
        if (_cancellationTokenSource == value)
          return;

        _cancellationTokenSource = value;
        if (_cancellationTokenSource != null)
          SearchStarted?.Invoke(this, EventArgs.Empty);
        else
          SearchFinished?.Invoke(this, EventArgs.Empty);
      }
    }

    private IVPWait Wait { get; }
    private IVPMessageService MessageBoxService { get; }
    private IVPMessageService ProjectStatusMessageService { get; }
    private IVPLanguageManager LanguageManager { get; }
    private IVPSearchTextValidator SearchTextValidator { get; }
    /// <summary>
    /// The reset comes first so history and the start point from an earlier block do not carry
    /// over. If any link of the command chain is null, no pane opens and nothing is reported.
    /// </summary>
    private void InitDialogCall(IVPSearchableBlock block)
    {
      ResetSearchState(block);
      VPBindingManager.Instance.ModelViewManager?.CommandManager?.GetCommand((EVPSystemCommandIdentifier)EVPAPMCommandIdentifier.ShowNetworkSearchAndReplacePane)?.Execute(block);
    }
    /// <summary>
    /// Searches the given network from the given position and, on each miss, moves to the
    /// neighbouring network, wrapping around. It stops as soon as the next pick has already been
    /// visited twice. With networks A, B, C and a downward start in B, the order is B, C, A, B, C,
    /// A, and then it stops because B has been seen twice. With a single network X the list gives X
    /// again, so X is searched twice: once from the position and once from its first or last
    /// position.
    /// </summary>
    private async Task<VPBlockNetworkSearchResult> SearchInAllNetworksAsync(
      IVPSearchableBlockNetwork networkToSearchIn,
      List<IVPSearchableBlockNetwork> allNetworks,
      IVPEditorPositionData positionToStartAt,
      CancellationToken cancellationToken)
    {
      // If the search took the entire UI thread time for 1 min it is very bad.
      // In general this should hardly ever happen because the timeout acutally applies to start
      // the search in the UI thread. Finding the search term should not take that long.
      var uiTimeout = TimeSpan.FromMinutes(1);
      var visitedNetworks = new List<IVPSearchableBlockNetwork>();
      var nextNetworkToSearchIn = networkToSearchIn;
      VPBlockNetworkSearchResult searchResult;
      do
      {
        // If the network cannot be made active and expanded within the timeout, the result carries
        // only that network.
        if (!await nextNetworkToSearchIn.EnsureIsActiveAndExpandedAsync(uiTimeout, cancellationToken).ConfigureAwait(true))
          return new VPBlockNetworkSearchResult
          {
            Network = nextNetworkToSearchIn
          };

        // After the first pass the stored position no longer applies. Each later network is
        // searched from its first position going down or its last position going up.
        var isRetryingInPreviouslyUsedNetwork = visitedNetworks.Any();
        if (isRetryingInPreviouslyUsedNetwork)
          positionToStartAt = GetSearchNetworkStartPositionDataForSearchDirection(Settings.SearchDirection, nextNetworkToSearchIn);

        var searchHistoryEntry = SearchResultHistory.Where(sr => sr.Network == positionToStartAt?.Network).ToList();
        // Because && binds tighter than ||, this is true either on a retry, or when history has
        // entries for the start network and the first of them ends at a different offset than the
        // start position.
        var isFirstRunInNetwork = searchHistoryEntry.Count != 0 &&
                                   searchHistoryEntry.First().MatchPositionData.TextEndOffset != positionToStartAt.TextEndOffset ||
                                   isRetryingInPreviouslyUsedNetwork;
        // Only an upward search sets these flags. It counts as a first run when no match has been
        // recorded for that network yet.
        if (Settings.SearchDirection == EVPBlockSearchDirection.Up)
        {
          Settings.SearchOptionInternal = EVPSearchOptionInternal.NeedsToCheckForSelectionOfElement;
          Settings.IsFirstSearchRunInNetwork = searchHistoryEntry.Count == 0;
        }

        searchResult = await nextNetworkToSearchIn.SearchNextAsync(positionToStartAt, Settings, cancellationToken, isFirstRunInNetwork).ConfigureAwait(true);
        if (searchResult.IsMatch)
          return searchResult;

        // The miss is recorded for the loop's stop condition, and the selection is cleared so no
        // stale highlight stays behind.
        visitedNetworks.Add(nextNetworkToSearchIn);
        nextNetworkToSearchIn.ClearSelection();
        nextNetworkToSearchIn = GetNextNetworkInSearchDirection(nextNetworkToSearchIn, allNetworks, Settings.SearchDirection) ?? _searchStartingNetwork;
      } while (visitedNetworks.Count(n => n == nextNetworkToSearchIn) < 2);
      return searchResult;
    }
    /// <summary>
    /// Index arithmetic with wrap-around. With three networks, index 2 going down gives 3, which
    /// wraps to 0, and index 0 going up gives -1, which wraps to 2. It throws if the current
    /// network is not in the list.
    /// </summary>
    private IVPSearchableBlockNetwork GetNextNetworkInSearchDirection(
      IVPSearchableBlockNetwork currentNetwork,
      List<IVPSearchableBlockNetwork> allNetworks,
      EVPBlockSearchDirection searchDirection)
    {
      var currentNetworkIndex = allNetworks.IndexOf(currentNetwork);
      if (currentNetworkIndex == -1)
        throw new ArgumentException("'allNetworks' does not contain 'currentNetwork'.", nameof(currentNetwork));

      var nextNetworkIndex = currentNetworkIndex + (searchDirection == EVPBlockSearchDirection.Down ? 1 : -1);
      if (nextNetworkIndex > allNetworks.Count - 1)
        nextNetworkIndex = 0;
      if (nextNetworkIndex < 0)
        nextNetworkIndex = allNetworks.Count - 1;
      return allNetworks[nextNetworkIndex];
    }
    private IVPEditorPositionData GetSearchNetworkStartPositionDataForSearchDirection(EVPBlockSearchDirection direction, IVPSearchableBlockNetwork searchableNetwork)
    {
      return direction == EVPBlockSearchDirection.Down
        ? searchableNetwork.GetSerializedDataForFirstPosition()
        : searchableNetwork.GetSerializedDataForLastPosition();
    }
    /// <summary>
    /// Same path as ContinueReplaceAsync. The isReplacing flag only changes which message texts are
    /// chosen.
    /// </summary>
    public async Task<VPBlockNetworkSearchResult> ContinueSearchAsync(IVPBlockSearchAndReplaceSettings searchAndReplaceSettings, CancellationTokenSource cancellationTokenSource)
    {
      return await SearchAsync(searchAndReplaceSettings, cancellationTokenSource, false);
    }
    public async Task<VPBlockNetworkSearchResult> ContinueReplaceAsync(IVPBlockSearchAndReplaceSettings searchAndReplaceSettings, CancellationTokenSource cancellationTokenSource)
    {
      return await SearchAsync(searchAndReplaceSettings, cancellationTokenSource, true);
    }

    /// <summary>
    /// LastSearchResult is reset first, so a call refused because a search is running or no block
    /// is targeted returns an empty result.
    /// </summary>
    private async Task<VPBlockNetworkSearchResult> SearchAsync(IVPBlockSearchAndReplaceSettings searchAndReplaceSettings, CancellationTokenSource cancellationTokenSource, bool isReplacing)
    {
      LastSearchResult = new VPBlockNetworkSearchResult();
      if (IsSearchInProgress || TargetBlock == null)
        return LastSearchResult;

      // Setting the source raises SearchStarted. The finally block clears it and raises
      // SearchFinished, including after early returns and exceptions.
      CancellationTokenSource = cancellationTokenSource ?? new CancellationTokenSource();
      try
      {
        // Copies the given settings, or the shared ones when none are given, into Settings and
        // adds the search text to the text history.
        ApplySearchSettings(searchAndReplaceSettings ?? Settings, true);
        // Only the first search after a reset records the starting network and the editor's
        // current position. Later calls keep them, even after the history has been cleared.
        if (_searchStartingNetwork == null)
        {
          _searchStartingNetwork = TargetBlock.ActiveSearchableNetwork;
          if (!await TargetBlock.ActiveSearchableNetwork.EnsureIsActiveAndExpandedAsync(TimeSpan.FromMinutes(1), CancellationTokenSource.Token).ConfigureAwait(true))
            return new VPBlockNetworkSearchResult {Network = _searchStartingNetwork};

          _searchStartingEditorPosition = TargetBlock.ActiveSearchableNetwork.GetSerializedDataForCurrentPosition();
        }

        // Continues just after the last match, or from the recorded start when no match exists
        // yet. Before the first match, selections in every other network are cleared.
        var lastNetwork = SearchResultHistory.Any() ? SearchResultHistory.Last().Network : _searchStartingNetwork;
        var lastPositionData = SearchResultHistory.Any() ? SearchResultHistory.Last().MatchPositionData : _searchStartingEditorPosition;
        if (!SearchResultHistory.Any())
          TargetBlock.SearchableNetworks.Except(new[] {lastNetwork}).ForEach(n => n.ClearSelection());
        // The CurrentNetwork scope limits the list to one network, so the loop wraps within it.
        var searchableNetworks = Settings.SearchScope == EVPBlockSearchScope.CurrentNetwork ? new List<IVPSearchableBlockNetwork> {lastNetwork} : TargetBlock.SearchableNetworks.ToList();
        LastSearchResult = await SearchInAllNetworksAsync(lastNetwork, searchableNetworks, lastPositionData, CancellationTokenSource.Token).ConfigureAwait(true);

        // A cancellation observed without an exception is still reported, as a status message and
        // a message box.
        if (CancellationTokenSource?.IsCancellationRequested == true)
        {
          var reachedSearchStartInfo = isReplacing
            ? string.Format(LanguageManager.GetText(23502788), Settings.SearchText)
            : string.Format(LanguageManager.GetText(23502787), Settings.SearchText);
          ProjectStatusMessageService.SendInfoMessage(reachedSearchStartInfo);
          MessageBoxService.SendInfoMessage(reachedSearchStartInfo, new VPReachedSearchStartMessageContext(TargetBlock));
        }
        else if (LastSearchResult.IsMatch)
        {
          // Reaching a position already in history means the search went all the way round. After
          // the report, history is cleared, so the next continue starts again from the recorded
          // start. Replace-all gets no message box.
          if (SearchResultHistory.Exists(r => r.MatchPositionData.Equals(LastSearchResult.MatchPositionData)))
          {
            var foundSameLocationInfo = isReplacing
              ? string.Format(LanguageManager.GetText(23502786), Settings.SearchText)
              : LanguageManager.GetText(23502771);
            ProjectStatusMessageService.SendInfoMessage(foundSameLocationInfo);
            if (searchAndReplaceSettings?.IsReplaceAll != true)
              MessageBoxService.SendInfoMessage(foundSameLocationInfo, new VPReachedSearchStartMessageContext(TargetBlock));
            ResetLastSearchInfo();
          }
          else
          {
            // A new match is appended and highlighted. The previous match's selection is cleared
            // only when it lies in a different network.
            var lastHistoryEntry = SearchResultHistory.Count != 0 ? SearchResultHistory.Last().Network : null;
            SearchResultHistory.Add(LastSearchResult);
            if (lastHistoryEntry != LastSearchResult.Network)
              lastHistoryEntry?.ClearSelection();
            LastSearchResult.Network?.HighlightPosition(LastSearchResult.MatchPositionData, LastSearchResult.MatchTextRange);
            ProjectStatusMessageService.SendInfoMessage(string.Format(LanguageManager.GetText(23502772), Settings.SearchText, LastSearchResult.MatchedText,
                                                                      SearchResultHistory.Last().Network.GetHumanReadablePositionDescription(LastSearchResult.MatchPositionData, LastSearchResult.MatchTextRange)));
          }
        }
        else
        {
          // No match anywhere: the status message is always sent, but the message box is skipped
          // for replace-all.
          var reachedStartInfo = isReplacing
            ? string.Format(LanguageManager.GetText(23502786), Settings.SearchText)
            : string.Format(LanguageManager.GetText(23502770), Settings.SearchText);
          ProjectStatusMessageService.SendInfoMessage(reachedStartInfo);
          if (searchAndReplaceSettings?.IsReplaceAll != true)
            MessageBoxService.SendInfoMessage(reachedStartInfo, new VPReachedSearchStartMessageContext(TargetBlock));
        }
      }
      catch (OperationCanceledException)
      {
        // A thrown cancellation becomes a result with WasCancelled set, and that result is also
        // stored as LastSearchResult.
        return LastSearchResult = new VPBlockNetworkSearchResult {WasCancelled = true};
      }
      finally
      {
        CancellationTokenSource = null;
      }
      return LastSearchResult;
    }
    /// <summary>
    /// If a search is still running, the reset is deferred until it ends, so SetupSearch can be
    /// raised before the new block is targeted.
    /// </summary>
    public void ShowSearchDialog(string selectedText, IVPSearchableBlock block, bool calledFromWithinANetwork, bool forceSearchInCurrentNetwork)
    {
      InitDialogCall(block);
      SetupSearch?.Invoke(this, new VPSetupBlockSearchEventArgs(selectedText, calledFromWithinANetwork, forceSearchInCurrentNetwork));
    }
    public void ShowReplaceDialog(string selectedText, IVPSearchableBlock block, bool calledFromWithinANetwork, bool forceSearchInCurrentNetwork)
    {
      InitDialogCall(block);
      SetupReplace?.Invoke(this, new VPSetupBlockSearchEventArgs(selectedText, calledFromWithinANetwork, forceSearchInCurrentNetwork));
    }
    /// <summary>
    /// Returns false when nothing is running. Canceled is raised before the token is cancelled. The
    /// wait ends once SearchAsync's finally has cleared the source. Its own token comes from a
    /// fresh source that nothing cancels.
    /// </summary>
    public async Task<bool> CancelSearchAsync()
    {
      if (!IsSearchInProgress)
        return false;

      Canceled?.Invoke(this, EventArgs.Empty);
      CancellationTokenSource.Cancel();

      // ReSharper disable once ConvertClosureToMethodGroup
      await Wait.UntilAsync(() => !IsSearchInProgress, new CancellationTokenSource().Token).ConfigureAwait(true);
      return true;
    }
    /// <summary>
    /// Clears only the match state. The starting network and position stay.
    /// </summary>
    private void ResetLastSearchInfo()
    {
      LastSearchResult = new VPBlockNetworkSearchResult();
      SearchResultHistory.Clear();
    }
    private IVPBlockSearchAndReplaceSettings GetDefaultSearchSettings()
    {
      return new VPBlockSearchAndReplaceSettings
      {
        IsMatchCase = false,
        IsMatchWholeWord = false,
        SearchText = null,
        SearchDirection = EVPBlockSearchDirection.Down,
        SearchMode = EVPBlockSearchMode.Normal,
        SearchScope = EVPBlockSearchScope.AllNetworks
      };
    }
    /// <summary>
    /// Copies the fields one by one into the shared Settings. When settings is Settings itself, the
    /// copies change nothing, but the text is still added to history if requested.
    /// </summary>
    private void ApplySearchSettings(IVPBlockSearchAndReplaceSettings settings, bool addSearchTextToHistory)
    {
      Settings.SearchText = settings.SearchText;
      if (addSearchTextToHistory)
        Settings.AddTextToHistory(true, settings.SearchText, 10);
      Settings.IsMatchCase = settings.IsMatchCase;
      Settings.IsMatchWholeWord = settings.IsMatchWholeWord;
      Settings.SearchDirection = settings.SearchDirection;
      Settings.SearchMode = settings.SearchMode;
      Settings.SearchScope = settings.SearchScope;
    }
    public void ResetSearchStateForCurrentBlock(IVPBlockSearchAndReplaceSettings currentSearchAndReplaceSettings = null)
    {
      ResetSearchState(TargetBlock, currentSearchAndReplaceSettings);
    }

    /// <summary>
    /// This is the only place a search should be stopped and all new instances should be created.
    /// </summary>
    public void ResetSearchState(IVPSearchableBlock block, IVPBlockSearchAndReplaceSettings currentSearchAndReplaceSettings = null)
    {
      // Any CanSearchReset handler can veto the reset. With several subscribers, the delegate call
      // returns the last handler's result.
      if (CanSearchReset?.Invoke(this, block) == false)
        return;

      // A running search is cancelled without blocking the calling thread. The state is replaced
      // once the search has ended.
      var cancelTask = CancelSearchAsync();
      // A cancel that finished at once, because nothing was running, lets the reset happen now.
      // Otherwise the reset runs again after the cancel, and the veto is asked again.
      if (!cancelTask.IsCompleted)
      {
        ResetSearchStateAfterCancelAsync(cancelTask, block, currentSearchAndReplaceSettings);
        return;
      }

      // The target and start point are replaced only here. Passing settings copies them without
      // adding the text to history.
      TargetBlock = block;
      if (currentSearchAndReplaceSettings != null)
        ApplySearchSettings(currentSearchAndReplaceSettings, false);
      _searchStartingNetwork = null;
      _searchStartingEditorPosition = null;
      ResetLastSearchInfo();
      SearchReseted?.Invoke(this, EventArgs.Empty);
    }
    /// <summary>
    /// async void, so nothing awaits it and an exception surfaces on the synchronization context.
    /// </summary>
    private async void ResetSearchStateAfterCancelAsync(Task cancelTask, IVPSearchableBlock block, IVPBlockSearchAndReplaceSettings currentSearchAndReplaceSettings)
    {
      await cancelTask.ConfigureAwait(true);
      ResetSearchState(block, currentSearchAndReplaceSettings);
    }
    /// <inheritdoc />
    bool IVPBlockSearch.AreSearchSettingsValid(IVPBlockSearchAndReplaceSettings searchAndReplaceSettings)
    {
      searchAndReplaceSettings = searchAndReplaceSettings ?? Settings;
      return SearchTextValidator.IsSearchTextValid(searchAndReplaceSettings.SearchText, searchAndReplaceSettings.SearchMode, false);
    }
    private void OnActivePluginChanged(VPValueChangedEventArgs<IVPPlugin> pluginChangedEventArgs)
    {
      // A plugin that is not a code unit editor, or has no code unit, gives a null block, which
      // leaves no target.
      ResetSearchState(GetSearchableBlockFromPlugin(pluginChangedEventArgs.NewValue));
    }
    private IVPSearchableBlock GetSearchableBlockFromPlugin(IVPPlugin plugin)
    {
      // The block is obtained by invoking the handler registered for the code unit under this key.
      return (plugin as IVPCodeUnitEditorPlugin)?.CodeUnit == null
        ? null
        : DynamicEventManager.InvokeHandler<IVPSearchableBlock>((IVPGlobalEventCacheOwner)(plugin as IVPCodeUnitEditorPlugin).CodeUnit, "{0809527f-90e7-42de-a5cc-7fe43ee4c837}");
    }

    public bool IsSearchAllowed(IVPSearchableBlock searchableBlock)
    {
      // Refused while a search runs, for a null block, or when IsKnowHowProtect is set.
      return !IsSearchInProgress && searchableBlock != null && !searchableBlock.IsKnowHowProtect;
    }
    public bool IsContinueSearchAllowed(IVPSearchableBlock searchableBlock)
    {
      // NullAsEmpty makes a null search text count as empty, which is refused.
      return Settings.SearchText.NullAsEmpty().Length > 0 && IsSearchAllowed(searchableBlock);
    }
    /// <summary>
    /// Passed as the context of message boxes. Equality is based only on the hash of the type and
    /// the block, so two contexts for the same block compare equal.
    /// </summary>
    private class VPReachedSearchStartMessageContext
    {
      private VPWeakReference<IVPSearchableBlock> Block { get; }
      public VPReachedSearchStartMessageContext(IVPSearchableBlock block)
      {
        Block = new VPWeakReference<IVPSearchableBlock>(block);
      }
      public override int GetHashCode()
      {
        // When the block is no longer available through Target, its part of the hash is 0, so
        // contexts whose blocks are all gone compare equal.
        var hc = Block.Target?.GetHashCode() ?? 0;
        return $"{GetType()}|{hc}".GetHashCode();
      }
      public override bool Equals(object other)
      {
        // Any other type gives null, which never equals an int, so the comparison is false.
        var hc = (other as VPReachedSearchStartMessageContext)?.GetHashCode();
        return GetHashCode() == hc;
      }
    }
  }
}
