namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
  using ActiproSoftware.Text;
  using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
  using System;


  /// <summary>
  /// Performs an editing action.
  /// </summary>
  public class SelectToVisibleTopAction : EditActionBase {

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

        // Select to the top of the viewable area
        double preferredX = view.Selection.PreferredHorizontalLocation;
        // Index 0 is the first visible line even if it is partly hidden, unlike the bottom action.
        // The count check above still returns early on an empty view.
        TextPosition position = view.VisibleViewLines[0].LocationToPosition(preferredX, LocationToPositionAlgorithm.BestFit);
        // The range is rebuilt from the existing start, so the anchor and the mode are kept.
        view.Selection.SelectRange(new TextPositionRange(view.Selection.StartPosition, position), view.Selection.Mode, false);
      }
    }
  }
}
