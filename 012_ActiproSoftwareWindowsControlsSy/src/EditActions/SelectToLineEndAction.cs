namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
  using ActiproSoftware.Text;
  using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
  using System;


  /// <summary>
  /// Defines an action that selects to the end of the current line.
  /// </summary>
  public class SelectToLineEndAction : EditActionBase {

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
        // If virtual, select to start of the view line
        IEditorViewLine viewLine = view.GetViewLine(view.Selection.EndPosition);
        // A virtual line has no text to end at, so the end stops at its start position instead.
        // Only the end moves; the selection start stays as the anchor.
        if (viewLine.IsVirtualLine)
          view.Selection.EndPosition = ((ITextViewLine)viewLine).StartPosition;
        else
          view.Selection.EndPosition = view.PositionFinder.GetPositionForLineEnd(view.Selection.EndPosition);
      }
    }
  }
}
