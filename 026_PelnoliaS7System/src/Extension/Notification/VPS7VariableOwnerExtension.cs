/*
 * Marks a variable owner for synchronisation and tests whether its variable enumerator is online,
 * both through access by property name.
 */
namespace Pelnolia.S7System.Extension.Notification
{
  #region Using Directives

  using Pelnolia.S7System.Interfaces;
  using Pelnolia.VPSystem.VPFunctions;

  #endregion


  public static class VPS7VariableOwnerExtension
  {
    #region Methods

    public static void Mark4Syncronize(this IVPS7VariableOwner owner)
    {
      owner.SetPropertyValue("IsSyncronizeMarked", true);
    }


    internal static bool IsOnline(this IVPS7VariableOwner owner)
    {
      var onlineEnumerator = owner.GetPropertyValue<S7Variable.VPS7VariableEnumerator<IVPS7VariableEnumeratorSource>>("VariableEnumerator");
      // False when the owner has no enumerator, so a missing enumerator reads as offline.
      return onlineEnumerator != null && onlineEnumerator.GetPropertyValue<bool>("IsOnline");
    }

    #endregion
  }
}
