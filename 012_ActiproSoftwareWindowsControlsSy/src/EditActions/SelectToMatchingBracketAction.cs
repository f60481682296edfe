namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
  using ActiproSoftware.Text;
  using ActiproSoftware.Text.Analysis;
  using ActiproSoftware.Text.Analysis.Implementation;
  using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
  using System;


  /// <summary>
  /// Defines an action that selects to the next matching bracket.
  /// </summary>
  public class SelectToMatchingBracketAction : EditActionBase {

    /// <summary>
    /// Returns a value indicating whether the action is able to execute for the specified view.
    /// </summary>
    /// <param name="view">An <see cref="IEditorView"/>.</param>
    /// <returns>
    /// <c>True</c> if the action can execute; otherwise, <c>false</c>.
    /// </returns>
    /// <exception cref="ArgumentNullException"><c>view</c> is <c>null</c>.</exception>
    public override bool CanExecute(IEditorView view) {
      // Check view
      if (view == null)
        throw new ArgumentNullException("view");

      // Check document and language
      IEditorDocument document = view.SyntaxEditor.Document;
      // Needs the same document, language and structure matcher that Execute checks; without any
      // of them Execute does nothing.
      return ((document != null) && (document.Language != null) && (document.Language.GetStructureMatcher() != null));
    }

    /// <summary>Executes an action on a view.</summary>
    /// <param name="view">An <see cref="IEditorView"/>.</param>
    /// <exception cref="ArgumentNullException"><c>view</c> is <c>null</c>.</exception>
    public override void Execute(IEditorView view) {
      // Check view
      if (view == null)
        throw new ArgumentNullException("view");

      // Check document and language
      IEditorDocument document = view.SyntaxEditor.Document;
      if ((document != null) && (document.Language != null)) {
        // Get a structure matcher
        IStructureMatcher structureMatcher = document.Language.GetStructureMatcher();
        if (structureMatcher != null) {
          TextSnapshotOffset sourceOffset = view.Selection.EndSnapshotOffset;
          // Matching starts from the selection end, so an extended selection keeps matching from
          // where the end now is.
          IStructureMatchResultSet matchResultSet = structureMatcher.Match(sourceOffset, new StructureMatchOptions { IsNavigationRequest = true });
          // At least two results are needed: the source and a partner to move to.
          if ((matchResultSet != null) && (matchResultSet.Results != null) && (matchResultSet.Results.Count > 1)) {
            // Search for the index of the source (cursor offset) in the results
            int resultIndex = -1;
            // Stays null, with resultIndex at -1, when no result is flagged as the source. The
            // forward search then scans from index 0, and the wraparound loop never runs.
            IStructureMatchResult matchResult = null;
            for (int i = 0; i < matchResultSet.Results.Count; i++) {
              IStructureMatchResult curMatchResult = matchResultSet.Results[i];
              if ((curMatchResult != null) && (curMatchResult.IsSource)) {
                resultIndex = i;
                matchResult = curMatchResult;
                break;
              }
            }

            // Find the result following the source
            IStructureMatchResult nextMatchResult = null;
            // Results without a navigation offset are skipped, since they give no place to move
            // to.
            for (int i = resultIndex + 1; i < matchResultSet.Results.Count; i++) {
              IStructureMatchResult curMatchResult = matchResultSet.Results[i];
              if (curMatchResult != null) {
                // Found an result with a navigation offset
                if (curMatchResult.NavigationSnapshotOffset != null) {
                  nextMatchResult = curMatchResult;
                  break;
                }
              }
            }

            // Check for result which wrapped around the end
            if (nextMatchResult == null) {
              // Wraps around to results before the source. For example, the source at index 2 with
              // nothing usable after it moves to a partner at index 0.
              for (int i = 0; i < resultIndex; i++) {
                IStructureMatchResult curMatchResult = matchResultSet.Results[i];
                if (curMatchResult != null) {
                  // Found an result with a navigation offset
                  if (curMatchResult.NavigationSnapshotOffset != null) {
                    nextMatchResult = curMatchResult;
                    break;
                  }
                }
              }
            }

            if (nextMatchResult != null) {
              // When the source has its own navigation offset, the range from it to the partner is
              // selected. Otherwise only the end moves and the anchor stays.
              if ((matchResult != null) && (matchResult.NavigationSnapshotOffset != null))
                view.Selection.SelectRange(new TextRange((int)matchResult.NavigationSnapshotOffset.Value, (int)nextMatchResult.NavigationSnapshotOffset.Value));
              else
                view.Selection.EndOffset = (int)nextMatchResult.NavigationSnapshotOffset.Value;
            }
          }
        }
      }
    }
  }
}
