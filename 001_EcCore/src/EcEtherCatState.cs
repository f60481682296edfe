namespace EcCore
{
  /// <summary>
  /// EtherCat bus and slave states
  /// </summary>
  public enum EcEtherCatState
  {
    /// <summary>
    /// Unknown state
    /// </summary>
    EUnknown = 0,
    
    /// <summary>
    /// EtherCat Init state
    /// </summary>
    EInit = 1,

    /// <summary>
    /// EtherCat Preop state
    /// </summary>
    EPreop = 2,

    /// <summary>
    /// EtherCat Safeop state
    /// </summary>
    ESafeop = 3,

    /// <summary>
    /// EtherCat Op state
    /// </summary>
    EOp = 4,

    /// <summary>
    /// EtherCat boot-strap state
    /// </summary>
    EBootstrap = 5
  }
}
