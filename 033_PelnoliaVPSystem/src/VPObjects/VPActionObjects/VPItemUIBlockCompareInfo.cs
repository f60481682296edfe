using Pelnolia.VPSystem.VPTypes.Extension;


namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
  /// <summary>
  /// Info class for current compare state
  /// </summary>
  public class VPItemUIBlockCompareInfo : VPObject, IVPItemUIBlockCompareInfo
  {
    #region IVPItemUIBlockCompareInfo Implementations

    /// <summary>
    /// Gets or sets the Owner of current VPItemUIBlockCompareInfo.
    /// </summary>
    /// <value>
    /// The Owner of current VPItemUIBlockCompareInfo.
    /// </value>
    public IVPItemUIInfo Owner { get; set; }

    /// <summary>
    /// Each setter below also raises a change for the owner's tree items, so the tree refreshes
    /// whenever compare data changes.
    /// </summary>
    private string _message;

    /// <summary>
    /// Gets or sets the message.
    /// </summary>
    /// <value>
    /// The message.
    /// </value>
    public string Message
    {
      get
      {
        return _message;
      }
      set
      {
        _message = value;
        this.RaisePropertyChanged(p => p.Message);
        // The property path runs through Owner.Owner.ItemTree, so that chain has to reach the tree
        // items for this notification to be aimed at them.
        this.RaisePropertyChanged(p => p.Owner.Owner.ItemTree.TreeItems);
      }
    }

    private string _description;

    /// <summary>
    /// Gets or sets the description.
    /// </summary>
    /// <value>
    /// The description.
    /// </value>
    public string Description
    {
      get
      {
        return _description;
      }
      set
      {
        _description = value;
        this.RaisePropertyChanged(p => p.Description);
        this.RaisePropertyChanged(p => p.Owner.Owner.ItemTree.TreeItems);
      }
    }

    private bool _isEqual;

    /// <summary>
    /// Gets or sets if something is equal.
    /// </summary>
    /// <value>
    /// if something is equal.
    /// </value>
    public bool IsEqual
    {
      get
      {
        return _isEqual;
      }
      set
      {
        _isEqual = value;
        this.RaisePropertyChanged(p => p.IsEqual);
        this.RaisePropertyChanged(p => p.Owner.Owner.ItemTree.TreeItems);
      }
    }
    #endregion

    #region ctor

    /// <summary>
    /// Initializes a new instance of the <see cref="VPItemUIBlockCompareInfo"/> class.
    /// </summary>
    /// <param name="owner">The owner.</param>
    public VPItemUIBlockCompareInfo(IVPItemUIInfo owner)
    {
      // The owner is not checked for null, and the change notifications in the setters go through
      // it.
      Owner = owner;
    }
    #endregion

  }
}
