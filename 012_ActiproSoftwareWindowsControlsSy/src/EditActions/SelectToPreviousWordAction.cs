namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
  using ActiproSoftware.Text;
  using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
  using System;


  /// <summary>
  /// Performs an editing action.
  /// </summary>
  public class SelectToPreviousWordAction : EditActionBase {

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
        // Get the offset of previous word
        int visibleWordOffset = Helper.GetVisibleOffset(view, new TextSnapshotOffset(view.CurrentSnapshot, view.FindPreviousWordStart()), true);
        // The word start goes through Helper.GetVisibleOffset before use, and this action passes
        // true where SelectToNextWordAction passes false. Only the end moves.
        view.Selection.EndOffset = visibleWordOffset;
      }
    }
  }
}
