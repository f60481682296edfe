namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
  using ActiproSoftware.Text;
  using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
  using System;


  /// <summary>
  /// Performs an editing action.
  /// </summary>
  public class SelectToNextWordAction : EditActionBase {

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
        // Get the offset of next word
        int visibleWordOffset = Helper.GetVisibleOffset(view, new TextSnapshotOffset(view.CurrentSnapshot, view.FindNextWordStart()), false);
        // The word start goes through Helper.GetVisibleOffset before use, and this action passes
        // false where SelectToPreviousWordAction passes true. Only the end moves.
        view.Selection.EndOffset = visibleWordOffset;
      }
    }
  }
}
