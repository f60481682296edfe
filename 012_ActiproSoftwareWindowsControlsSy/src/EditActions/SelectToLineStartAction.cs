namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
  using ActiproSoftware.Text;
  using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
  using System;


  /// <summary>
  /// Defines an action that selects to the start of the current line.
  /// </summary>
  public class SelectToLineStartAction : EditActionBase {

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
        // The line is looked up from the selection end, so repeated presses follow the moving end
        // rather than the anchor.
        IEditorViewLine viewLine = view.GetViewLine(view.Selection.EndPosition);
        // Outside virtual lines the end toggles. With four spaces of indent, an end at column 10
        // goes to column 4, then to column 0, then back to 4.
        if (viewLine.IsVirtualLine)
          // If virtual, select to start of the view line
          view.Selection.EndPosition = ((ITextViewLine)viewLine).StartPosition;
        else {
          // If caret isn't at indent, move to indent
          if (view.Selection.EndOffset != ((ITextViewLine)viewLine).FirstNonWhitespaceOffset)
            view.Selection.EndOffset = ((ITextViewLine)viewLine).FirstNonWhitespaceOffset;
          else
            // Else, move to line start
            view.Selection.EndPosition = ((ITextViewLine)viewLine).StartPosition;
        }
      }
    }
  }
}
