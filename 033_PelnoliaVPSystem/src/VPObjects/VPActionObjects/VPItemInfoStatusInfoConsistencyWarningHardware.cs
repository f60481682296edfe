using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
  /// <summary>
  /// Class for current VPItemBase ItemInformation for tree item in tree system.
  /// </summary>
  public class VPItemInfoStatusInfoConsistencyWarningHardware:VPItemInfoStatusInfoConsistencyWarning
  {

    #region ctor

    /// <summary>
    /// Initializes a new instance of the <see cref="VPItemInfoStatusInfoConsistencyWarningHardware" /> class.
    /// </summary>
    /// <param name="source">The source.</param>
    /// <param name="message">The message.</param>
    /// <param name="description">The description.</param>
    public VPItemInfoStatusInfoConsistencyWarningHardware(string source, string message, string description = null):base(source, message, description)
    {
      InitForHardware();
    }

    public VPItemInfoStatusInfoConsistencyWarningHardware():base()
    {
      InitForHardware();
    }

    /// <summary>
    /// Init runs first so that the hardware warning state set after it is the one that stays.
    /// </summary>
    private void InitForHardware()
    {
      Init();
      // The state is assigned after Init so that Init cannot overwrite it.
      ItemInfoState = EVPItemInfoState.ConsitencyWarningHardware;
    }
    #endregion
  }
}
