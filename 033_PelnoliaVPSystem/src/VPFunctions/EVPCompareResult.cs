/*
 * Outcome of a comparison; NonCompare marks inputs that could not be compared.
 */
namespace Pelnolia.VPSystem.VPFunctions
{
  public enum EVPCompareResult
  {
    NonCompare = -999,
    LessThen = -1,
    Equal = 0,
    GreaterThen = 1
  }
}
