/*
 * Answers whether a tree item's owner reports an S7 project as its owner; a null owner, or one
 * lacking the interface, gives false.
 */
#region Directives


using Pelnolia.S7System.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
#endregion

namespace Pelnolia.S7System.Implementation
{
  public static class VPProjectTreeHelper
  {
    #region methods

    public static bool HasS7ProjectAsOwner(IVPItemUIOwner itemUIOwner)
    {
      return ( itemUIOwner as IVPHasS7ProjectAsOwner )?.HasS7ProjectAsOwner == true;
    }
    #endregion
  }
}
