namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Automation.Peers {
  using ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining;
  using ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives;
  using System.Collections.Generic;
  using System.Diagnostics.CodeAnalysis;
  using System.Windows.Automation.Peers;


  /// <summary>
  /// Exposes <see cref="EditorOutliningMargin"/> types to UI Automation.
  /// </summary>
  public class EditorOutliningMarginAutomationPeer : FrameworkElementAutomationPeer {

    /// <summary>
    /// Initializes a new instance of the <see cref="EditorOutliningMarginAutomationPeer"/> class.
    /// </summary>
    public EditorOutliningMarginAutomationPeer(EditorOutliningMargin owner)
      : base(owner) {
    }

    /// <summary>
    /// Gets the <c>AutomationControlType</c> for the element associated with this <see cref="EditorOutliningMarginAutomationPeer"/>.
    /// </summary>
    /// <returns>The <c>AutomationControlType</c> for the element.</returns>
    protected override AutomationControlType GetAutomationControlTypeCore() {
      return AutomationControlType.Pane;
    }

    /// <summary>
    /// Gets a <see cref="List{AutomationPeer}"/> that contains all child elements of this outlining margin AutomationPeer.
    /// </summary>
    /// <returns>A <see cref="List{AutomationPeer}"/> containing all the child elements.</returns>
    [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
    protected override List<AutomationPeer> GetChildrenCore() {
      // Get base children
      List<AutomationPeer> result = base.GetChildrenCore();

      // Add any outlining nodes
      EditorOutliningMargin owner = (EditorOutliningMargin)Owner;
      IEditorView view = owner.View;
      if (view != null) {
        IOutliningManager outliningManager = view.SyntaxEditor.Document.OutliningManager;
        if (outliningManager != null) {
          // Only visible view lines get toggle peers, so the set of children changes as the view
          // scrolls.
          foreach (ITextViewLine vl in view.VisibleViewLines) {
            OutliningState outliningState = outliningManager.GetOutliningState(new ActiproSoftware.Text.TextSnapshotRange(view.CurrentSnapshot, vl.StartOffset, vl.EndOffset));
            // A line counts if it starts an expanded node or holds a collapsed one; lines that lie
            // only inside a node get no peer.
            bool hasNode = ((outliningState & OutliningState.HasExpandedNodeStart) == OutliningState.HasExpandedNodeStart);
            bool hasCollapsedNode = ((outliningState & OutliningState.HasCollapsedNode) == OutliningState.HasCollapsedNode);
            if (hasNode || hasCollapsedNode) {
              // The base may return null, so the list is created on first use.
              if (result == null)
                result = new List<AutomationPeer>();

              // A new toggle peer is created on every call, using the line range including its
              // terminator and the line bounds.
              result.Add(new EditorOutliningMarginToggleButtonAutomationPeer(owner, vl.SnapshotRangeIncludingLineTerminator, vl.Bounds));
            }
          }
        }
      }
      
      // Still null when the base returned null and no outlining line was found.
      return result;
    }

    /// <summary>
    /// Gets the name of the owner type that is associated with this UI Automation peer.
    /// </summary>
    /// <returns>The name of the owner type.</returns>
    protected override string GetClassNameCore() {
      return Owner.GetType().Name;
    }

    /// <summary>
    /// Returns a human readable string that is the localized version of the ControlType.
    /// </summary>
    /// <returns>A string that contains "outlining margin".</returns>
    protected override string GetLocalizedControlTypeCore() {
      return "outlining margin";
    }
  }
}
