/*
 * Keeps per-line block monitoring items keyed by line number and refreshes them from incoming
 * status data. A derived class fills the dictionary in Initialize. UpdateBuffer then records a
 * timestamp in UpdateTimes, marks every item invalid, appends each matching status record to its
 * item, and rebuilds the BufferedEntries snapshot that GetBufferRange filters by network. Items
 * keep appended values in MonitoringCache, which can be read back per update timestamp. The
 * interface members are explicit implementations that forward to the protected virtual methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelnolia.S7System.CompilerManagement.Arguments;
using Pelnolia.S7System.Interfaces;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.S7System.OnlineManagement
{
  public abstract class VPS7BlockMonitoringBuffer : Dictionary<uint, IVPS7BlockMonitoringItem>, IVPS7BlockMonitoringBuffer, IDisposable
  {
    /// <summary>
    /// Flat copy of the dictionary values that GetBufferRange reads; UpdateBuffer clears and
    /// refills it after each update.
    /// </summary>
    protected readonly VPConcurrentList<IVPS7BlockMonitoringItem> BufferedEntries;
    /// <summary>
    /// Guards Dispose so its cleanup runs once; the derived Initialize sets it back to false.
    /// </summary>
    protected bool DisposedValue;

      /// <summary>
      /// False while UpdateBuffer is running; a call that arrives meanwhile returns at once and its
      /// data is dropped.
      /// </summary>
      public bool IsBufferAvailable { get; private set; }


    protected VPS7BlockMonitoringBuffer()
    {
      // UpdateTimes is a get-only property, so the constructor is the only place it can be
      // assigned.
      UpdateTimes =  new List<DateTime>();
      BufferedEntries = new VPConcurrentList<IVPS7BlockMonitoringItem>();
      IsBufferAvailable = true;
    }
    
    protected abstract bool Initialize<TItem>(IVPS7BlockMonitoringOwner source) where TItem : IVPS7BlockMonitoringItem, new();

    /// <summary>
    /// Null data or a busy buffer makes the call a no-op. Exceptions are logged and not rethrown,
    /// and the finally block always marks the buffer available again.
    /// </summary>
    protected async Task UpdateBuffer(IList<VPBlockStatusInfo> monitoringData)
    {
      if (!IsBufferAvailable)
      {
        return;
      }

      if(monitoringData == null)
      {
        return;
      }

      try
      {
        IsBufferAvailable  = false;
        DateTime timeStamp = DateTime.Now;
        UpdateTimes.Add(timeStamp);
        // Awaited so the background invalidation pass has finished before any status is appended
        // for this timestamp.
        await SetBufferEntriesInvalid();

        foreach (VPBlockStatusInfo statusInfo in monitoringData.ToList().Where(statusInfo => ContainsKey(statusInfo.Line+1)))
        {
            this[statusInfo.Line+1].AppendStatusInfo(statusInfo, timeStamp);
            this[statusInfo.Line+1].UpdateRequired = true;
        }
        // Rebuilt from all values, not only the updated ones, so range queries see the whole
        // block.
        BufferedEntries.Clear();
        BufferedEntries.AddRange(this.Values);
      }
      catch (IndexOutOfRangeException exception)
      {
        VPLoggingFunctions.Error(this, exception);
      }
      catch (System.Exception exception)
      {
        VPLoggingFunctions.Error(this, exception);
      }
      finally
      {
        IsBufferAvailable = true;
      }
    }

        /// <summary>
        /// Runs on a worker task. Each item's UpdateRequired takes its previous IsValid, so items
        /// that were valid last cycle are flagged for a refresh, and then every item is marked
        /// invalid. Values is copied with ToList before the loop.
        /// </summary>
        protected Task SetBufferEntriesInvalid()
        {
            return VPThreadProvider.Instance.StartTask(() =>
                                            {
                                                       foreach (IVPS7BlockMonitoringItem item in Values.ToList())
                                                       {
                                                         item.UpdateRequired = item.IsValid;
                                                         item.IsValid        = false;
                                                        }
            });
        }


    /// <summary>
    /// Refills the snapshot from the dictionary if the snapshot is empty but items exist, for
    /// example before the first update. It then returns one network's items as a new list.
    /// </summary>
    protected virtual IList<IVPS7BlockMonitoringItem> GetBufferRange(ushort network)
    {
        if ((this.BufferedEntries.Count == 0) && (this.Values.Count > 0))
        {
            this.BufferedEntries.AddRange(this.Values);
        }

        return this.BufferedEntries.Where(item => item.NetworkNumber == network).ToList();
    }

    /// <summary>
    /// Collects the cached values stored under this exact key from every item that has one. Pass a
    /// timestamp from UpdateTimes to get the values appended at that update.
    /// </summary>
    protected virtual IList<VPBlockStatusInfo> GetBufferedMonitoringDataByTimeIndex(DateTime timeIndex)
    {
      List<VPBlockStatusInfo> result = new List<VPBlockStatusInfo>();

      foreach (IVPS7BlockMonitoringItem item in Values.Where(cache => cache.MonitoringCache.ContainsKey(timeIndex)))
      {
        result.AddRange(item.MonitoringCache.Where(cache => cache.Key == timeIndex).Select(cache => cache.Value));
      }
        return result;
    }

      protected virtual void ClearBufferedMonitoringData()
      {
          foreach (IVPS7BlockMonitoringItem item in Values)
          {
              item.MonitoringCache.Clear();
          }
      }

      /// <summary>
      /// True if any item still holds at least one cached value.
      /// </summary>
      protected virtual bool HasBufferedMonitoringData()
      {
          return Values.Any(item => item.MonitoringCache.Count != 0);
      }

      #region IVPS7BlockMonitoringBuffer
      IList<VPBlockStatusInfo> IVPS7BlockMonitoringBuffer.GetBufferedMonitoringDataByTimeIndex(DateTime timeIndex)
    {
      return GetBufferedMonitoringDataByTimeIndex(timeIndex);
    }

    void IVPS7BlockMonitoringBuffer.ClearBufferedMonitoringData()
    {
        ClearBufferedMonitoringData();
    }

    bool IVPS7BlockMonitoringBuffer.HasBufferedMonitoringData()
    {
        return HasBufferedMonitoringData();
    }

      void IVPS7BlockMonitoringBuffer.SetBufferEntriesInvalid()
      {
          SetBufferEntriesInvalid();
      }

      #endregion IVPS7BlockMonitoringBuffer

    protected virtual IList<DateTime> UpdateTimes { get; }

    IList<System.DateTime> IVPS7BlockMonitoringBuffer.UpdateTimes
    {
      get { return UpdateTimes; }
    }

    bool IVPS7BlockMonitoringBuffer.Initialize<TItem>(IVPS7BlockMonitoringOwner source)
    {
       return this.Initialize<TItem>(source);
    }

      async Task IVPS7BlockMonitoringBuffer.UpdateBufferAsync(IList<VPBlockStatusInfo> monitoringData)
      {
          await UpdateBuffer(monitoringData);
      }

      IList<IVPS7BlockMonitoringItem> IVPS7BlockMonitoringBuffer.GetBufferRange(ushort network)
      {
          return GetBufferRange(network);
      }

      /// <summary>
      /// Collections are cleared only when called with disposing set to true. The recycle manager
      /// collect and the flag update run in both cases, and a second call does nothing while
      /// DisposedValue stays true.
      /// </summary>
      protected virtual void Dispose(bool disposing)
    {
        if (!DisposedValue)
        {
            if (disposing)
            {
                this.UpdateTimes?.Clear();
                this.BufferedEntries?.Clear();
                this.Clear();
            }

            VPBindingManager.Instance.ModelViewManager?.RecycleManager?.Collect();
            DisposedValue = true;
        }
    }

    // This code added to correctly implement the disposable pattern.
    public void Dispose()
    {
        Dispose(true);
    }
  }
}
