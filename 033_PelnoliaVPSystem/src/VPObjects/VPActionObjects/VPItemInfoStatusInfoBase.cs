using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
  /// <summary>
  /// Class for current VPItemBase ItemInformation for tree item in tree system.
  /// </summary>
  public abstract class VPItemInfoStatusInfoBase : IVPItemInfoStatusInfo
  {
    #region IVPItemInfoStatusInfo Implementations

    /// <summary>
    /// Gets or sets the source for current VPItemBase ItemInformation item.
    /// </summary>
    /// <value>
    /// The source.
    /// </value>
    public string Source { get; set; }

    /// <summary>
    /// Gets or sets the VPItemBase information message text.
    /// </summary>
    /// <value>
    /// The message.
    /// </value>
    public string MessageText { get; set; }

    /// <summary>
    /// Gets or sets the VPItemBase information description text.
    /// </summary>
    /// <value>
    /// The VPItemBase information Description.
    /// </value>
    public string DescriptionText { get; set; }

    /// <summary>
    /// Gets or sets the state of the VPItemBase information item
    /// </summary>
    /// <value>
    /// The state of the VPItemBase information item.
    /// </value>
    public EVPItemInfoState ItemInfoState { get; set; }

    /// <summary>
    /// Gets or sets the StatusImageSource path string.
    /// </summary>
    /// <value>
    /// The StatusImageSource path string.
    /// </value>
    public string StatusImageSource { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is generic info.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is generic info; otherwise, <c>false</c>.
    /// </value>
    public bool IsGenericInfo { get; set; }

    #endregion



    #region Cotr
    /// <summary>
    /// Initializes a new instance of the <see cref="VPItemInfoStatusInfoBase"/> class.
    /// </summary>
    /// <param name="message">The message.</param>
    protected VPItemInfoStatusInfoBase(string message)
    {
      MessageText = message;
    }
    /// <summary>
    /// Leaves every property at its default, so Source, MessageText and DescriptionText are null
    /// until a derived class sets them.
    /// </summary>
    protected VPItemInfoStatusInfoBase() { }


    /// <summary>
    /// Initializes a new instance of the <see cref="VPItemInfoStatusInfoBase"/> class.
    /// </summary>
    /// <param name="source">The source.</param>
    /// <param name="message">The message.</param>
    /// <param name="description">The description.</param>
    protected VPItemInfoStatusInfoBase(string source, string message, string description)
    {
      // The values are stored exactly as given, with no null check, so a null description stays
      // null.
      Source = source;
      MessageText = message;
      DescriptionText = description;
    }
    #endregion

  }
}
