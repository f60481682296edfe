/*
 * Resolves an S7 variable owner's CPU device, S7 project and owning block, and fetches its
 * variable enumerator through GetPropertyValue with the property name "VariableEnumerator".
 */
namespace Pelnolia.S7System.Extension.Environment
{
  #region Using Directives

  using Pelnolia.S7System.Extension.Element;
  using Pelnolia.S7System.Interfaces;
  using Pelnolia.VPSystem.VPFunctions;
  using Pelnolia.VPSystem.VPObjects.VPElements;
  using Pelnolia.VPSystem.VPObjects.VPModuls;

  #endregion


  public static class VPS7VariableOwnerExtension
  {
    #region Methods

    public static IVPCpuDevice GetCpuDevice(this IVPS7VariableOwner owner)
    {
      // Only owners that are VPElement instances can be resolved; any other implementation of the
      // interface yields null, as in the two methods below.
      return owner is VPElement o ? o.GetCpuDeviceOwner() : null;
    }

    public static IVPS7Project GetS7Project(this IVPS7VariableOwner owner)
    {
      return owner is VPElement o ? o.GetS7Project() : null;
    }

    public static S7Block.S7Block GetBlock(this IVPS7VariableOwner owner)
    {
      return owner is VPElement o ? o.GetS7BlockOwner() : null;
    }

    #endregion


    public static S7Variable.VPS7VariableEnumerator<IVPS7VariableEnumeratorSource> GetVariableEnumerator(this IVPS7VariableOwner owner)
    {
      // The property is looked up by its string name, so a renamed property is not caught at
      // compile time.
      return owner.GetPropertyValue<S7Variable.VPS7VariableEnumerator<IVPS7VariableEnumeratorSource>>("VariableEnumerator");
    }
  }
}
