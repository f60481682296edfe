namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
  using ActiproSoftware.Text;
  using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
  using System;


  /// <summary>
  /// Defines an action that selects to the start of the line content.
  /// </summary>
  public class SelectToLineStartAfterIndentationAction : EditActionBase {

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
        IEditorViewLine viewLine = view.GetViewLine(view.Selection.EndPosition);
        // Unlike SelectToLineStartAction this never toggles, so repeated presses keep the end at
        // the first non-whitespace offset. Virtual lines go to their start position.
        if (viewLine.IsVirtualLine)
          // If virtual, select to start of the view line
          view.Selection.EndPosition = ((ITextViewLine)viewLine).StartPosition;
        else
          // Select to line start after indentation
          view.Selection.EndOffset = ((ITextViewLine)viewLine).FirstNonWhitespaceOffset;
      }
    }
  }
}
