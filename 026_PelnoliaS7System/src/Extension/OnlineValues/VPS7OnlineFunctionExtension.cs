/*
 * Forwards online-value operations to a VPS7OnlineControllerBase by invoking its members by name
 * with explicit parameter type lists. Each extension therefore depends on the controller having a
 * member of the same name with exactly those parameter types.
 */
namespace Pelnolia.S7System.Extension.OnlineValues
{
  #region Using Directives

  using System.Collections.Generic;

  using Pelnolia.S7System.Interfaces;
  using Pelnolia.VPSystem.VPFunctions;
  using Pelnolia.VPSystem.VPOnlineManagement.Controller;

  #endregion


  public static class VPS7OnlineFunctionExtension
  {
    #region Methods

    public static void UpdateReadAsync(this VPS7OnlineControllerBase owner, IEnumerable<IVPS7OnlineItem> oldReadList, IEnumerable<IVPS7OnlineItem> newReadList, bool cyclicRead, bool forceTelegram)
    {
      // The type array picks the overload that takes two item sequences and two flags. The
      // arguments must follow that order: old list, new list, cyclic read, force telegram.
      owner.InvokeMethod(nameof(UpdateReadAsync), new[]
                                                  {
                                                    typeof(IEnumerable<IVPS7OnlineItem>),
                                                    typeof(IEnumerable<IVPS7OnlineItem>),
                                                    typeof(bool),
                                                    typeof(bool)
                                                  }, oldReadList, newReadList, cyclicRead, forceTelegram);
    }

    public static void Delete(this VPS7OnlineControllerBase owner, IVPS7VariableOwner table)
    {
      // nameof(Delete) resolves to "Delete", so the controller member must carry that name and
      // take a single IVPS7VariableOwner.
      owner.InvokeMethod(nameof(Delete), new[] { typeof(IVPS7VariableOwner) }, table);
    }

    #endregion
  }
}
