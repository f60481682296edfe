namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
  using ActiproSoftware.Text;
  using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
  using System;


  /// <summary>
  /// Performs an editing action.
  /// </summary>
  public class SelectToDocumentStartAction : EditActionBase {

    /// <summary>Executes an action on a view.</summary>
    /// <param name="view">An <see cref="IEditorView"/>.</param>
    /// <exception cref="ArgumentNullException"><c>view</c> is <see langword="null"/>.</exception>
    public override void Execute(IEditorView view) {
      // Check view
      if (view == null)
        throw new ArgumentNullException("view");
      else if ((view.SyntaxEditor.IsVirtualSpaceAtLineEndEnabled) || (view.Selection.Mode == SelectionModes.Block) || (view.IsVirtualLine(0))) {
        // If virtual space at line end is enabled or block selection mode or virtual line, select to start of first line
        if (!view.SyntaxEditor.IsSelectionModeAllowed(view.Selection.Mode))
          return;
        // Setting a position rather than an offset keeps block and virtual-space selections in
        // line and character terms; the current mode, not continuous stream, must be allowed here.
        view.Selection.EndPosition = new TextPosition(0, 0);
      }
      else {
        // Otherwise, select to document start
        if (!view.SyntaxEditor.IsSelectionModeAllowed(SelectionModes.ContinuousStream))
          return;
        // This branch runs only outside block mode, so continuous-stream permission is checked;
        // offset 0 is the first character of the document.
        view.Selection.EndOffset = 0;
      }
    }
  }
}
