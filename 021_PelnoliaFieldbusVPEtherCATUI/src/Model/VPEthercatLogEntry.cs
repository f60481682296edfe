/*
 * Output-panel entry for EtherCAT messages that fixes its timestamp at creation and reports an
 * empty device name when no device is set.
 */
using System;
using System.Collections.Generic;
using Pelnolia.VPSystem.VPManagement.OutputManagement;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.Fieldbus.VPEtherCAT.UI.Model
{
  public class VPEthercatLogEntry : IVPOutputEntry
  {
    public object Identifier { get; set; }
    public string Source { get; set; }
    public IVPErrorType ErrorType { get; set; }
    public IEnumerable<IVPActionItem> Actions { get; set; }
    public IVPProject Project { get; set; }
    public uint Column { get; set; }
    public uint Index { get; set; }
    public uint Line { get; set; }
    public string Message { get; set; }
    public object MessageObject { get; set; }
    public DateTime TimeStamp
    {
      get { return _messageDateTime; }
    }
    public string MessageDetail { get; set; }
    public int ErrorCode { get; set; }
    public IEnumerable<IVPOutputEntry> SubItems { get; set; }
    public IVPDevice Device { get; set; }
    public string DeviceName
    {
      get { return Device == null ? string.Empty : Device.Name; }
    }

    /// <summary>
    /// Set once at construction, so TimeStamp never changes afterwards, and clones keep the
    /// original's time.
    /// </summary>
    private readonly DateTime _messageDateTime = DateTime.Now;

    /// <summary>
    /// Returns a shallow copy of this entry, ignoring the argument; collections such as Actions and
    /// SubItems are shared with the copy.
    /// </summary>
    public IVPOutputEntry Clone(IVPOutputEntry entry)
    {
      return (IVPOutputEntry)MemberwiseClone();
    }

    public bool Deleted { get; set; }
  }
}
