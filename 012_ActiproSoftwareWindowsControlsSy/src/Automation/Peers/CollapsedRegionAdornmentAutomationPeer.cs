namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Automation.Peers {
  using ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives;
  using System;
  using System.Collections.Generic;
  using System.Diagnostics.CodeAnalysis;
  using System.Windows.Automation.Peers;


  /// <summary>
  /// Exposes <see cref="CollapsedRegionAdornment"/> types to UI Automation.
  /// </summary>
  public class CollapsedRegionAdornmentAutomationPeer : FrameworkElementAutomationPeer {

    /// <summary>
    /// Initializes a new instance of the <see cref="CollapsedRegionAdornmentAutomationPeer"/> class.
    /// </summary>
    public CollapsedRegionAdornmentAutomationPeer(CollapsedRegionAdornment owner)
      : base(owner) {
    }

    /// <summary>
    /// Gets the <c>AutomationControlType</c> for the element associated with this <see cref="CollapsedRegionAdornmentAutomationPeer"/>.
    /// </summary>
    /// <returns>The <c>AutomationControlType</c> for the element.</returns>
    protected override AutomationControlType GetAutomationControlTypeCore() {
      // Reported as a pane; the localized type string below gives the more specific description.
      return AutomationControlType.Pane;
    }

    /// <summary>
    /// Gets the string that uniquely identifies the element that is associated with this <see cref="CollapsedRegionAdornmentAutomationPeer"/>.
    /// </summary>
    /// <returns>The identifier that is associated with the owning control.</returns>
    protected override string GetAutomationIdCore() {
      CollapsedRegionAdornment owner = (CollapsedRegionAdornment)Owner;
      ActiproSoftware.Text.TextSnapshotRange range = owner.SnapshotRange;
      // Built from the region's start in display coordinates. A region starting at display line
      // 12, character 5 gives "CollapsedRegionAdornment-L12-C5". Two adornments starting at the
      // same place share an id.
      return "CollapsedRegionAdornment-L" + range.StartPosition.DisplayLine + "-C" + range.StartPosition.DisplayCharacter;
    }

    /// <summary>
    /// Gets a <see cref="List{AutomationPeer}"/> that contains all child elements of this collapsed region AutomationPeer.
    /// </summary>
    /// <returns>A <see cref="List{AutomationPeer}"/> containing all the child elements.</returns>
    [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
    protected override List<AutomationPeer> GetChildrenCore() {
      // Returning null reports no children, so the adornment is a leaf to UI Automation.
      return null;
    }

    /// <summary>
    /// Gets the name of the owner type that is associated with this UI Automation peer.
    /// </summary>
    /// <returns>The name of the owner type.</returns>
    protected override string GetClassNameCore() {
      // Uses the runtime type, so subclasses report their own type name.
      return Owner.GetType().Name;
    }

    /// <summary>
    /// Gets the status of the line for this automation peer.
    /// </summary>
    /// <returns>A string containing the start and end line and character positions.</returns>
    [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object[])")]
    protected override string GetItemStatusCore() {
      CollapsedRegionAdornment owner = (CollapsedRegionAdornment)Owner;
      ActiproSoftware.Text.TextSnapshotRange range = owner.SnapshotRange;
      // The status spans start to end in display coordinates, for example "12,5-20,1". No format
      // provider is passed, so the current culture formats the numbers.
      return string.Format("{0},{1}-{2},{3}", 
        range.StartPosition.DisplayLine, range.StartPosition.DisplayCharacter, 
        range.EndPosition.DisplayLine, range.EndPosition.DisplayCharacter);
    }

    /// <summary>
    /// Returns a human readable string that is the localized version of the ControlType.
    /// </summary>
    /// <returns>A string that contains "collapsed region".</returns>
    protected override string GetLocalizedControlTypeCore() {
      // This is a fixed English string and is not read from resources.
      return "collapsed region";
    }

    /// <summary>
    /// Gets the text label of the <see cref="T:System.Windows.FrameworkElement"/> that is associated with this <see cref="T:System.Windows.Automation.Peers.FrameworkElementAutomationPeer"/>.
    /// </summary>
    /// <returns>The text label of the element that is associated with this automation peer.</returns>
    protected override string GetNameCore() {
      // The name is the adornment's own text.
      CollapsedRegionAdornment owner = (CollapsedRegionAdornment)Owner;
      return owner.Text;
    }
  }
}
