/*
 * Collects every descendant of an item that is of type T, recursing depth-first, and returns them
 * in a new list.
 */
using System.Collections.Generic;
using System.Linq;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPTypes.Extension;

namespace Pelnolia.VPSystem.VPFunctions.Extensions
{
  public static class IVPItemExtension
  {
    public static IEnumerable<T> GetAllSubItemsOfType<T>(this IVPItem ownerItem)
    {
      var subItems = new List<T>();

      ownerItem.SubItems.ForEach(item =>
      {
        subItems.AddRange(item.GetAllSubItemsOfType<T>());
      });

      // Direct children are added only after every child's subtree has been searched, so deeper
      // matches come before them in the list.
      ownerItem.SubItems.OfType<T>().ForEach(item =>
      {
        subItems.Add(item);
      });

      return subItems;
    }
  }
}
