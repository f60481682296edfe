/*
 * Event payload that carries one item status value, fixed at construction, to handlers of a
 * collection status change.
 */
#region Directives

using System;
using Pelnolia.VPSystem.VPTypes.Enumeration;
#endregion

namespace Pelnolia.S7System.EventArguments
{
  public class VPCollectionStatusChangedEventArgs : EventArgs
  {
    #region properties

    public EVPItemStatus ItemStatus { get; }
    #endregion

    #region constructors
    public VPCollectionStatusChangedEventArgs( EVPItemStatus itemStatus )
    {
      ItemStatus = itemStatus;
    }
    #endregion
  }
}
