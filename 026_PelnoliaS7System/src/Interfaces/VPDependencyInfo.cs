/*
 * Two mutable flags, both false by default, set by whoever builds it.
 */
#region Directives

#endregion

namespace Pelnolia.S7System.Interfaces
{
  public class VPDependencyInfo
  {
    #region properties

    public bool Exists { get;  set; }

    public bool ExactVersion { get;  set; }

    #endregion
  }
}
