using System;

namespace Pelnolia.VPSystem.VPObjects.VPModuls
{
  /// <summary>
  /// Carries the old and new slot and rack of a moved component.
  /// </summary>
  public class VPComponentMovedEventArgs : EventArgs
  {
    /// <summary>
    /// This property is used to get sender slot number
    /// </summary>
    public int OldSlotNumber { get; set; }
    /// <summary>
    /// This property is used as target slot number
    /// </summary>
    public int NewSlotNumber { get; set; }

    /// <summary>
    /// This property is used to get sender rack number
    /// </summary>
    public int OldRackNumber { get; set; }

    /// <summary>
    /// This property is used as target rack number
    /// </summary>
    public int NewRackNumber { get; set; }
  }
}
