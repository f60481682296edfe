using Pelnolia.VPSystem.VPTypes.Enumeration;


namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
  /// <summary>
  /// Class for current VPItemBase ItemInformation for tree item in tree system.
  /// </summary>
  public class VPItemInfoStatusInfoConsistencyErrorHardware:VPItemInfoStatusInfoConsistencyError
  {
    #region ctor

    /// <summary>
    /// Initializes a new instance of the <see cref="VPItemInfoStatusInfoConsistencyErrorHardware" /> class.
    /// </summary>
    /// <param name="source">The source.</param>
    /// <param name="message">The message.</param>
    /// <param name="description">The description.</param>
    public VPItemInfoStatusInfoConsistencyErrorHardware(string source, string message, string description = null):base(source, message, description)
    {
      InitForHardware();
    }
    public VPItemInfoStatusInfoConsistencyErrorHardware() :base() {
      InitForHardware();
    }

    /// <summary>
    /// Init runs first so that the hardware error state set after it is the one that stays.
    /// </summary>
    private void InitForHardware()
    {
      Init();
      // The state is assigned after Init so that Init cannot overwrite it.
      ItemInfoState = EVPItemInfoState.ConsitencyErrorHardware;
    }
    #endregion

  }
}
