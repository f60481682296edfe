namespace Pelnolia.S7System.S7Value
{
  using System;
  using System.Collections.ObjectModel;
  using System.Linq;
  using System.Threading;

  using VPSystem.VPManagement;

  using S7Datatype.Base;

  using Extension;

  /// <summary>
  /// The VP8 onlinevar value list.
  /// </summary>
  public class VPOnlineValueCollection : ObservableCollection<VPOnlineValue>
  {
    public double MiddleValue { get; private set; }

    public double LowestValue { get; private set; }

    public double HighestValue { get; private set; }

    public int Trend { get; private set; }

    public S7DataTypeBaseDefinition.EVPS7DataTypes DataType { get; private set; }

    public int Limit { get; set; }

    public System.Collections.Generic.IEnumerable<VPOnlineValue> ReverseList
    {
      get { return this.Reverse(); }
    }

    public bool IsValid { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="VPOnlineValueCollection"/> class.
    /// </summary>
    /// <param name="limit">The limit.</param>
    public VPOnlineValueCollection(int limit)
    {
      // Lowest, middle and highest start at 0, 1 and 2. Later readings only widen this range, so
      // it always includes 0 to 2.
      this.Limit = limit;
      this.Trend = 0;
      this.LowestValue = 0d;
      this.MiddleValue = 1d;
      this.HighestValue = 2d;
    }

    protected override void InsertItem(int index, VPOnlineValue item)
    {
      // Foreground threads insert directly. Background threads hand the insert to the dispatcher,
      // so the collection changes on the UI side.
      if (Thread.CurrentThread.IsBackground == false)
      {
        OnInsert(index, item);
        return;
      }

      VPApplicationDispatcherContainer.BackgroundAction(
        () =>
          {
            OnInsert(index, item);
          });
    }

    /// <summary>
    /// The on insert.
    /// </summary>
    /// <param name="index">
    /// The index.
    /// </param>
    /// <param name="item">
    /// The item.
    /// </param>
    private void OnInsert(int index, VPOnlineValue item)
    {
      // An index past the end is dropped silently, not thrown.
      if (index > this.Count)
      {
        return;
      }

      try
      {
        base.InsertItem(index, item);
        this.DataType = item?.Value?.S7DataTypeSubstituation ?? S7DataTypeBaseDefinition.EVPS7DataTypes.None;

        if (this.Count > this.Limit)
        {
          // Dropping the oldest entry shifts positions by one. The index moves back with it, so the
          // trend below compares against the same neighbour.
          this.RemoveAt(0);
          index--;
        }

        this.CalculateTrend(index, item);
      }
      catch (Exception)
      {
      }
    }

    protected void CalculateTrend(int index, VPOnlineValue item)
    {
      // The new item is compared with the element two slots back. When that slot is missing, or
      // the item is null, neither trend nor bounds change.
      var beforeItem = this.ElementAtOrDefault(index - 2);
      if (beforeItem != null && item != null)
      {
        // compare with before last
        if (beforeItem.ValueAsDouble > item.ValueAsDouble)
        {
          // Trend is a running count: it goes down on a fall, up on a rise, and stays the same on
          // an equal value.
          this.Trend--;
        }
        else if (beforeItem.ValueAsDouble < item.ValueAsDouble)
        {
          this.Trend++;
        }

        this.LowestValue = Math.Min(this.LowestValue, item.ValueAsDouble);
        this.HighestValue = Math.Max(this.HighestValue, item.ValueAsDouble);
        // Middle is the midpoint of the bounds seen so far. For example, lowest -4 and highest 10
        // give a middle of 3.
        this.MiddleValue = this.LowestValue + ((this.HighestValue - this.LowestValue) / 2d);
      }
    }
  }
}
