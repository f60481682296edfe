namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
  using ActiproSoftware.Text;
  using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
  using System;


  /// <summary>
  /// Performs an editing action.
  /// </summary>
  public class SelectToVisibleBottomAction : EditActionBase {

    /// <summary>Executes an action on a view.</summary>
    /// <param name="view">An <see cref="IEditorView"/>.</param>
    /// <exception cref="ArgumentNullException"><c>view</c> is <c>null</c>.</exception>
    public override void Execute(IEditorView view) {
      // Check view
      if (view == null)
        throw new ArgumentNullException("view");
      else if (!view.SyntaxEditor.IsSelectionModeAllowed(view.Selection.Mode))
        return;
      else {
        // Check fully visible line count
        if (view.VisibleViewLines.FullyVisibleCount <= 0)
          return;

        // Select to the bottom of the **fully visible** viewable area
        double preferredX = view.Selection.PreferredHorizontalLocation;
        // FullyVisibleCount - 1 is the last line shown in full, so a cut-off bottom line is never
        // picked. The count check above keeps this index at 0 or more.
        TextPosition position = view.VisibleViewLines[view.VisibleViewLines.FullyVisibleCount - 1].LocationToPosition(preferredX, LocationToPositionAlgorithm.BestFit);
        // The range is rebuilt from the existing start, so the anchor and the selection mode are
        // kept. The preferred X keeps the column across vertical moves.
        view.Selection.SelectRange(new TextPositionRange(view.Selection.StartPosition, position), view.Selection.Mode, false);
      }
    }
  }
}
