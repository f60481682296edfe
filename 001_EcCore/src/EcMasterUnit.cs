/*
 * Wraps an EtherCAT master object (EcMaster) for one device and exposes bus and slave queries to
 * the rest of the application. Public members that take station addresses translate them to slave
 * IDs through the SyncCache, then call the master's CoE services: SDO upload and download, object
 * dictionary lists, and object and entry descriptions. Every mailbox call passes its timeout
 * through PatchTimeout. Bus topology is rebuilt from per-slave bus info, so each slave learns
 * which neighbour sits on each of its four ports and what physics each port uses. State and the
 * connection-lost flag are guarded by their own locks so other threads can read them.
 */
using EcMasterDotNet;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;

namespace EcCore
{
  public partial class EcMasterUnit : IDisposable, IMasterNotifier
  {
    #region Private
    /// <summary>
    /// Per-port link bits of the DL status word, one bit apart: port A 0x0010, B 0x0020, C 0x0040,
    /// D 0x0080.
    /// </summary>
    private const UInt16 LinkAMask = 0x0010, LinkBMask = LinkAMask << 1, LinkCMask = LinkBMask << 1, LinkDMask = LinkCMask << 1;
    /// <summary>
    /// Per-port communication bits of the DL status word, two bits apart starting at 0x0200 for
    /// port A.
    /// </summary>
    private const UInt16 ComAMask = 0x0200, ComBMask = 0x0800, ComCMask = 0x2000, ComDMask = 0x8000;
    private Timer _timer;

    private int _timerNormalCounter;
    private int _timerLowerCounter;
    private int _timerLowestCounter;

    private DateTime? _waitSaveDeviceState;
    private bool _automaticModeActive;

    private long _notificationInProgressCounter;

    private readonly object _lockState = new object();
    private readonly object _lockReportedConnectionLost = new object();
    private readonly Dictionary<string, List<uint>> _perfMeasuringData = new Dictionary<string, List<uint>>();
    private readonly object _perfMeasuringDataLock = new object();
    private DateTime _lastUpdateOnTimer = DateTime.Now;
    private readonly object _lockUpdateOnTimer = new object();
    private readonly List<TimerNotification> _timerNotifications = new List<TimerNotification>();

    #endregion

    protected EcDevice Device;

    private bool _prepareMasterForShutdown;
    private bool _clientRegistered;
    private EcEniEngine.EcProgressBar _curProgressBar;
    private IntPtr _curMbx;
    private EcMasterUnitState _state = EcMasterUnitState.EDisconnected;
    private bool _reportedConnectionLost;
    private bool _lastUpdateOnTimerIsRunning = false;
    /// <summary>
    /// Holds the slaves processed by the newer bus-info path of GetSlavePortIdsAndDescriptor; the
    /// older path does not fill it.
    /// </summary>
    private List<SlaveBus> _busSlaves = null;

    protected IMaster EcMaster;

    private Thread _jobTask;
    private bool _jobTaskRunning;
    private bool _jobTaskShutDown;

    private readonly SyncCache _cache = new SyncCache();

    private uint _masterId;
    private int _eoeState;
    private int _cycleTimeUs;

    public int WorkerSleepTimeMs = 250;

    public EcMasterUnitState State
    {
      get
      {
        lock (_lockState)
        {
          return _state;
        }
      }
      set
      {
        lock (_lockState)
        {
          _state = value;
        }

        // The lock is released before the notification goes out, so handlers run without holding
        // _lockState.
        if (value == EcMasterUnitState.EConnectedAndBusScanned)
        {
          // In case of BusScanSubscan this event is not forwarded to EcAppInstance, we have to fire the event manually.
          SendGenericNotification(NotificationCode.EBusScanFinished, true);
        }
      }
    }

    protected bool ReportedConnectionLost
    {
      get
      {
        lock (_lockReportedConnectionLost)
        {
          return _reportedConnectionLost;
        }
      }
      set
      {
        lock (_lockReportedConnectionLost)
        {
          _reportedConnectionLost = value;
        }
      }
    }

    #region Public part

    internal event GenericNotificationEventHandler GenericNotificationEvent;

    public bool IsBusMisMatch { get; set; }

    public bool IsLineCrossed { get; set; }

    public bool IsLinkConnected { get; set; }

    public bool IsScanWithoutRevision { get; set; }

    public bool EnableRescueScan { get; set; }

    public bool LastProcessDataUpdateWasSuccessful { get; set; }

    public EcAppInstance AppInstance
    {
      get
      {
        if (Device == null)
        {
          return null;
        }
        return Device.AppInstance;
      }
    }

    public EcMasterDotNet.REGISTERRESULTS RegisterResults { get; set; }

    public EcCaptureFile CaptureFile { get; set; }

    public bool EnableAutomaticMode { get; set; }

    public bool AutomaticModeActive
    {
      get
      {
        return _automaticModeActive;
      }
      set
      {
        if (_automaticModeActive == value)
        {
          return;
        }

        // Leaving automatic mode holds off the next device-state save for 30 seconds. If a save is
        // already scheduled and the interval is positive, that save moves to a full interval from
        // now. For example, an interval of 10 reschedules it to now plus 10 minutes.
        if (!value)
        {
          _waitSaveDeviceState = DateTime.Now.AddSeconds(30);
          if (NextSaveDeviceState.HasValue && EcDefaultSettings.CaptureFileAutomaticInternalInMin > 0)
          {
            NextSaveDeviceState = DateTime.Now.AddMinutes(EcDefaultSettings.CaptureFileAutomaticInternalInMin);
          }
        }

        _automaticModeActive = value;
      }
    }

    public DateTime? NextSaveDeviceState { get; set; }

    public EcMasterProperties Properties { get; private set; }

    public EcMasterUnit(EcDevice device)
    {
      // If AssertArgument returns true for a null device, the constructor returns before Device
      // and Properties are set, so both stay null.
      if (EcResources.Logger.InternalError.AssertArgument(device != null, "EcMasterUnit: device is null."))
      {
        return;
      }

      Device = device;
      Properties = new EcMasterProperties();
    }

    #region Dispose

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
      if (!disposing)
      {
        return;
      }

      // The master is released while Device is still set, and Device is cleared only afterwards.
      ReleaseMaster();

      Device = null;
      
      if (_timer != null)
      {
        _timer.Dispose();
        _timer = null;
      }
    }

    #endregion

    #region LastError

    public uint LastErrorCode { get; set; }

    public string LastErrorText { get; set; }

    protected void ClearLastError()
    {
      LastErrorCode = 0;
      LastErrorText = "";
    }

    /// <summary>
    /// The text is refreshed only while a master exists; without one, LastErrorText keeps its
    /// previous value and only the code changes.
    /// </summary>
    protected void SetLastError(ECError eErrorCode)
    {
      LastErrorCode = (uint)eErrorCode;
      if (EcMaster != null)
      {
        LastErrorText = EcMaster.GetErrorText(eErrorCode);
        // In case of TestMaker use a backup error text formatter if master doesn't has none.
        if (string.IsNullOrEmpty(LastErrorText))
        {
          LastErrorText = eErrorCode.ToString();
        }
      }
    }

    protected String GetErrorText(ECError eRetVal)
    {
      return (EcMaster == null) ? "" : EcMaster.GetErrorText(eRetVal);
    }

    public string GetErrorText(uint eRetVal)
    {
      return GetErrorText((ECError)eRetVal);
    }

    public IMaster GetEcMaster()
    {
      return EcMaster;
    }

    #endregion

    /// <summary>
    /// Asks for how many slaves are configured in the master object dictionary.
    /// </summary>
    /// <param name="busSlaveCnt">Number of slaves found on the bus</param>
    /// <param name="cfgSlaveCnt">Number of configured slaves</param>
    /// <returns>true on success</returns>
    public bool ReadSlaveCount(out int busSlaveCnt, out int cfgSlaveCnt)
    {
      // Master object 0xF000 gives the bus slave count in dwGeneralInfo and the configured count
      // in dwGeneralCfg; both outputs are 0 when the read fails.
      var res = SdoUploadMasterOd(0xF000) as DN_EC_T_OBJF000;
      if (res == null)
      {
        busSlaveCnt = 0; cfgSlaveCnt = 0;
        return false;
      }

      busSlaveCnt = (int)res.dwGeneralInfo;
      cfgSlaveCnt = (int)res.dwGeneralCfg;
      return true;
    }

    public uint GetSlaveId(uint wStationAddress)
    {
      return _cache.GetSlaveId(wStationAddress);
    }

    public bool IsSlaveUnmanaged(uint wStationAddress)
    {
      // The cached value is unboxed straight to bool, so the cache must hold a bool for this key.
      return (bool)_cache.Get(SyncCache.EGetType.EIsSlaveUnmanaged, wStationAddress);
    }

    private bool[] DlStatusToPortStatus(UInt16 dlstat)
    {
      // A port counts as open when its communication bit is set. The second clause is true only
      // when the first already is, so the link bit alone never opens a port. Example: 0x0210 gives
      // A true and B, C, D false.
      bool[] PortStatus = {
                             ((dlstat &  ComAMask) == ComAMask) || ((dlstat & (ComAMask | LinkAMask)) == (ComAMask | LinkAMask)),
                             ((dlstat &  ComBMask) == ComBMask) || ((dlstat & (ComBMask | LinkBMask)) == (ComBMask | LinkBMask)),
                             ((dlstat &  ComCMask) == ComCMask) || ((dlstat & (ComCMask | LinkCMask)) == (ComCMask | LinkCMask)),
                             ((dlstat &  ComDMask) == ComDMask) || ((dlstat & (ComDMask | LinkDMask)) == (ComDMask | LinkDMask))
                           };
      return PortStatus;
    }

    private bool GetSlavePortIdsAndDescriptor(List < SlaveBus > busSlaves)
    {
      // Older masters supply no port neighbour IDs, so the topology is rebuilt here from DL status
      // and port physics. Every port ID starts at UInt32.MaxValue, which marks it as unconnected.
      // The physics string defaults to "YY" and is replaced by the 0x3000 object's descriptor, or
      // failing that by the ESI entry for the slave's identity.
      if (IsMasterVersionSmaller("02.07.00.00", true))
      {
        foreach (var b in busSlaves)
        {
          b.PortStatus = DlStatusToPortStatus(b.DlStatus);
          b.PortSlaveIds = new uint[] { UInt32.MaxValue, UInt32.MaxValue, UInt32.MaxValue, UInt32.MaxValue };
          b.PortPhysics = "YY";

          var od = GetSlave0X3000Object(b.StationAddress);
          // Currently physics are only in 0x3000 obj available
          if (od != null && od.PortDescriptor > 0)
          {
            b.PortPhysics = EcEniEngine.EcEniSlave.BuildPortPhysicsString(od.PortDescriptor);
          }
          else
          {
            var xml = new EcEniEngine.EcEniFile((EcEniEngine.EcEniFile.IErrorHandler)null, null);
            EcEniEngine.EcEniSlave s = xml.FindEsiSlave(b.VendorId, b.ProductCode, b.RevisionNo, false);
            if (s != null)
            {
              b.PortPhysics = s.PortPhysics;
            }
          }
        }

        // Needs a non-empty list, because the first slave seeds the sorted list; an empty list
        // makes busSlaves[0] throw.
        var lstSortedSlaves = new List<SlaveBus> { busSlaves[0] };

        // Each later slave is attached to the first slave already placed that has an open, still
        // free port. Ports are tried in the order D, B, C, matching EtherCAT frame processing
        // order. Placed slaves are inserted at the front, so the newest one is searched first. The
        // new slave always hangs off its own port A, and links are recorded in both directions.
        for (int i = 1; i < busSlaves.Count; i++)
        {
          var slave = busSlaves[i];
          foreach (var s in lstSortedSlaves)
          {
            if (s.PortStatus[3]
              && s.PortSlaveIds[3] == UInt32.MaxValue)
            {
              // When both physics strings are known and the parent port's physics differ from the
              // new slave's port A, the loop moves to the next candidate. That candidate's
              // remaining ports are not tried.
              if (s.PortPhysics != null && slave.PortPhysics != null
                && EcEniEngine.EcEniSlave.GetPortPhysics(s.PortPhysics, EcEniEngine.EcEniSlave.SlavePort.PortName.EPortD)
                   != EcEniEngine.EcEniSlave.GetPortPhysics(slave.PortPhysics, EcEniEngine.EcEniSlave.SlavePort.PortName.EPortA))
              {
                continue;
              }
              s.PortSlaveIds[3] = slave.SlaveId;
              slave.PortSlaveIds[0] = s.SlaveId;
              lstSortedSlaves.Insert(0, slave);
              break;
            }
            else if (s.PortStatus[1]
              && s.PortSlaveIds[1] == UInt32.MaxValue)
            {
              if (s.PortPhysics != null && slave.PortPhysics != null
                && EcEniEngine.EcEniSlave.GetPortPhysics(s.PortPhysics, EcEniEngine.EcEniSlave.SlavePort.PortName.EPortB)
                   != EcEniEngine.EcEniSlave.GetPortPhysics(slave.PortPhysics, EcEniEngine.EcEniSlave.SlavePort.PortName.EPortA))
              {
                continue;
              }
              s.PortSlaveIds[1] = slave.SlaveId;
              slave.PortSlaveIds[0] = s.SlaveId;
              lstSortedSlaves.Insert(0, slave);
              break;
            }
            else if (s.PortStatus[2]
              && s.PortSlaveIds[2] == UInt32.MaxValue)
            {
              if (s.PortPhysics != null && slave.PortPhysics != null
                && EcEniEngine.EcEniSlave.GetPortPhysics(s.PortPhysics, EcEniEngine.EcEniSlave.SlavePort.PortName.EPortC)
                   != EcEniEngine.EcEniSlave.GetPortPhysics(slave.PortPhysics, EcEniEngine.EcEniSlave.SlavePort.PortName.EPortA))
              {
                continue;
              }
              s.PortSlaveIds[2] = slave.SlaveId;
              slave.PortSlaveIds[0] = s.SlaveId;
              lstSortedSlaves.Insert(0, slave);
              break;
            }
          }
        }

        return true;
      }

      // Newer masters report each slave's neighbour IDs, port descriptor and line-crossing flag
      // directly. The first failing GetBusSlaveInfo aborts with false and leaves _busSlaves
      // holding the slaves processed so far.
      _busSlaves = new List<SlaveBus>();

        foreach (var b in busSlaves)
        {
        DN_EC_T_BUS_SLAVE_INFO o;
        if (EcMaster.GetBusSlaveInfo(true, b.StationAddress, out o) != ECError.EC_NOERROR)
          {
          return false;
        }

        if (!IsMasterVersionSmaller("02.07.02.04", true))
        {
          b.SlaveId = (UInt16)o.dwSlaveId;
        }
        b.PortStatus = DlStatusToPortStatus(o.wDlStatus);
          b.PortSlaveIds = o.adwPortSlaveIds;
        if (o.byPortDescriptor > 0)
        {
          b.PortPhysics = EcEniEngine.EcEniSlave.BuildPortPhysicsString(o.byPortDescriptor);
        }
          b.WrongConnected = o.bLineCrossed;
          b.AutoIncAddress = o.wAutoIncAddress.ToString();

          _busSlaves.Add(b);
        }

      // Slaves without a port descriptor get a physics string built from their open ports. A port
      // contributes only if it leads to a known neighbour that has physics. If nothing is
      // collected, the ESI entry is used, and "YY" when no entry matches.
      foreach (var busSlave in busSlaves)
      {
        if (busSlave.PortPhysics == null)
        {
          StringBuilder portPhysicsBuilder = new StringBuilder();
          for (int i = 0; i < busSlave.PortStatus.Length; ++i)
          {
            if (busSlave.PortStatus[i] && busSlave.PortSlaveIds[i] != UInt32.MaxValue && busSlaves.FirstOrDefault(b => { return b.SlaveId == busSlave.PortSlaveIds[i] && b.PortPhysics != null; }) != null)
            {
              portPhysicsBuilder.Append(EcEniEngine.EcEniSlave.BuildPortPhysicsString(busSlave.PortPhysics, i));
            }
          }
          busSlave.PortPhysics = portPhysicsBuilder.ToString().TrimEnd();
          if (String.IsNullOrEmpty(busSlave.PortPhysics))
          {
            var xml = new EcEniEngine.EcEniFile((EcEniEngine.EcEniFile.IErrorHandler)null, null);
            EcEniEngine.EcEniSlave s = xml.FindEsiSlave(busSlave.VendorId, busSlave.ProductCode, busSlave.RevisionNo, false);
            if (s != null)
            {
              busSlave.PortPhysics = s.PortPhysics;
            }
            else
            {
              busSlave.PortPhysics = "YY";
            }
          }
        }
      }

      // Runs after port IDs are set, so that slaves no other slave references can still be given a
      // parent.
      ConnectMissingSlaves(busSlaves);

      return true;
    }

    /// <summary>
    /// Read the station alias (identifying) address of the specified slave station.
    /// </summary>
    /// <returns>0 on error, else the station alias address.</returns>
    public uint GetStationAliasAddress(uint slaveAddress, bool useConfigSlave)
    {
      // With useConfigSlave, the configured identify value is returned. Otherwise the bus value is
      // used: older masters give wAliasAddress, and newer ones give wIdentifyData, falling back to
      // wAliasAddress when that is 0. Any failed call returns 0.
      if (useConfigSlave)
      {
        DN_EC_T_CFG_SLAVE_INFO cfgSlvInfo;
        if (EcMaster.GetCfgSlaveInfo(true, (ushort)slaveAddress, out cfgSlvInfo) == ECError.EC_NOERROR)
        {
          return cfgSlvInfo.wIdentifyData;
        }
      }
      else
      {
        DN_EC_T_BUS_SLAVE_INFO busSlvInfo;
        if (IsMasterVersionSmaller("02.07.02.04", true))
        {
          if (EcMaster.GetBusSlaveInfo(true, (ushort)slaveAddress, out busSlvInfo) == ECError.EC_NOERROR)
        {
          return busSlvInfo.wAliasAddress;
        }
      }
        else
      {
          if (EcMaster.GetBusSlaveInfo(true, (ushort)slaveAddress, out busSlvInfo) == ECError.EC_NOERROR)
        {
            // Get station alias from the slave register 0x10 if present, else take fixed station alias wAliasAddress from master
            if (busSlvInfo.wIdentifyData == 0) return busSlvInfo.wAliasAddress;
            return busSlvInfo.wIdentifyData;
          }
        }
      }
      return 0;
    }

    /// <summary>
    /// A slave other than the first is treated as connected when some other slave lists its SlaveId
    /// in PortSlaveIds. An unreferenced slave is linked to the closest earlier slave that has an
    /// open, free port among ports 1 to 3, using the lowest such port and the slave's own port 0.
    /// Example: slave 5 is unreferenced and slave 4 has no free open port, but slave 3 has port 1
    /// free; then slave 3 port 1 gets 5 and slave 5 port 0 gets 3.
    /// </summary>
    private static void ConnectMissingSlaves(List<SlaveBus> busSlaves)
    {
      foreach (var slaveBus in busSlaves)
      {
        if (!Object.ReferenceEquals(slaveBus, busSlaves[0]))
        {
          // Is actual Slave a parrent of another Slave? If yes, slave has been connected.
          bool isSlaveParent = false;
          foreach (var slaveBus2 in busSlaves)
          {
            if (!Object.ReferenceEquals(slaveBus, slaveBus2))
            {
              foreach (UInt32 slaveId in slaveBus2.PortSlaveIds)
              {
                if (slaveId == slaveBus.SlaveId)
                {
                  isSlaveParent = true;
                  break;
                }
              }
              if (isSlaveParent)
              {
                break;
              }
            }
          }
          
          // Connect slave with it's parrent
          if (!isSlaveParent)
          {
            for (int i = busSlaves.IndexOf(slaveBus) - 1; i >= 0; --i)
            {
              var s = busSlaves[i];
              var b = slaveBus;
              for (int j = 1; j < s.PortStatus.Length; j++)
              {
                if (s.PortSlaveIds[j] == UInt32.MaxValue && s.PortStatus[j])
                {
                  s.PortSlaveIds[j] = b.SlaveId;
                  b.PortSlaveIds[0] = s.SlaveId;
                  // Setting i to 0 makes the loop's --i end the outer search once a link is made.
                  i = 0;
                  break;
                }
              }
            }
          }
        }
      }
    }

    public bool ReadBusSlaveInfo(uint slaveAddress, out SlaveBusInfo slaveBusInfo)
    {
      slaveBusInfo = null;
      DN_EC_T_BUS_SLAVE_INFO busSlvInfo;
      if (EcMaster.GetBusSlaveInfo(true, (ushort)slaveAddress, out busSlvInfo) != ECError.EC_NOERROR)
      {
        return false;
      }

      // Only the system time difference is carried over from the bus slave info.
      slaveBusInfo = new SlaveBusInfo() { SystemTimeDifference = busSlvInfo.dwSystemTimeDifference };
      return true;
    }

    public List<Pdo> ReadPdoInfo(uint slaveId, bool completeAccessIsSupported)
    {
      var up = new PdoUpload(this);
      return up.ReadPdoInfo(slaveId, completeAccessIsSupported);
    }

    private List<uint> SdoUploadList(System.Collections.Generic.Dictionary<ushort, List<uint>> cache, uint slaveId, bool completeAccessIsSupported, ushort idx, ESdoUploadListType type = ESdoUploadListType.E32Bit)
    {
      // Results are cached per object index when a cache is given. A null result is stored as
      // well, so later calls with the same cache return null without reading again.
      if ((cache != null) && cache.ContainsKey(idx))
      {
        return cache[idx];
      }

      List<uint> res = null;
      if (completeAccessIsSupported)
      {
        // Complete access reads subindex 0 and all entries in one transfer, with room for 256
        // 32-bit entries plus the 2-byte header (1026 bytes).
        byte[] rdBufEx = SdoUpload(slaveId, idx, 0, 2 + 4 * 256, true);

        if (rdBufEx == null)
        {
          // If the complete-access read fails, the list is read again one subindex at a time; that
          // recursive call also fills the cache.
          return SdoUploadList(cache, slaveId, false, idx, type);
        }

        // Byte 0 holds the entry count and entries start at offset 2, each 1, 2 or 4 bytes wide.
        // An entry is added only if it fits in the returned buffer. Example: count 3 with 32-bit
        // entries in 14 bytes reads offsets 2, 6 and 10, and the last check is 2 + 8 + 4 = 14.
        if (rdBufEx.Length >= 1)
        {
          res = new List<uint>();
          for (int i = 0; i < rdBufEx[0]; ++i)
          {
            switch (type)
            {
              case ESdoUploadListType.E8Bit:
                if (rdBufEx.Length >= 2 + i + Math.Min(rdBufEx.Length, 1))
                {
                  res.Add(rdBufEx[2 + i]);
                }
                break;
              case ESdoUploadListType.E16Bit:
                if (rdBufEx.Length >= 2 + i * 2 + Math.Min(rdBufEx.Length, 2))
                {
                  byte[] helper = new byte[2];
                  System.Buffer.BlockCopy(rdBufEx, 2 + i * 2, helper, 0, Math.Min(rdBufEx.Length, helper.Length));
                  uint value = BitConverter.ToUInt16(helper, 0);
                  res.Add(value);
                }
                break;
              default:
                if (rdBufEx.Length >= 2 + i * 4 + Math.Min(rdBufEx.Length, 4))
                {
                  byte[] helper = new byte[4];
                  System.Buffer.BlockCopy(rdBufEx, 2 + i * 4, helper, 0, Math.Min(rdBufEx.Length, helper.Length));
                  uint value = BitConverter.ToUInt32(helper, 0);
                  res.Add(value);
                }
                break;
            }
          }
        }
      }
      else
      {
        // Subindex 0 is read as a 16-bit count, then subindices 1 to count are read one by one.
        // Entries that fail to read are skipped, so the list can be shorter than the count.
        uint? len = SdoUpload(slaveId, idx, 0, ESdoUploadListType.E16Bit);
        if (len != null)
        {
          res = new List<uint>();
          for (int i = 0; i < len; i++)
          {
            uint? val = SdoUpload(slaveId, idx, (byte)(i + 1), type);
            if (val != null)
            {
              res.Add((uint)val);
            }
          }
        }
      }


      if (cache != null)
      {
        cache[idx] = res;
      }

      return res;
    }

    /// <summary>
    /// Reads 1, 2 or 4 bytes and copies them into a zero-filled buffer of the full width, so a
    /// shorter reply leaves the high bytes 0. BitConverter uses the platform's byte order. Returns
    /// null when the read fails.
    /// </summary>
    private uint? SdoUpload(uint slaveId, ushort idx, byte subidx, ESdoUploadListType type)
    {
      switch (type)
      {
        case ESdoUploadListType.E8Bit:
          byte[] val8 = SdoUpload(slaveId, idx, subidx, 1, false);
          if (val8 != null)
          {
            return val8[0];
          }
          break;
        case ESdoUploadListType.E16Bit:
          byte[] val16 = SdoUpload(slaveId, idx, subidx, 2, false);
          if (val16 != null)
          {
            byte[] helper = new byte[2];
            System.Buffer.BlockCopy(val16, 0, helper, 0, Math.Min(val16.Length, helper.Length));
            return BitConverter.ToUInt16(helper, 0);
          }
          break;
        case ESdoUploadListType.E32Bit:
          byte[] val = SdoUpload(slaveId, idx, subidx, 4, false);
          if (val != null)
          {
            byte[] helper = new byte[4];
            System.Buffer.BlockCopy(val, 0, helper, 0, Math.Min(val.Length, helper.Length));
            return BitConverter.ToUInt32(helper, 0);
          }
          break;
      }
      return null;
    }

    public object SdoUploadMasterOd(ushort wObIndex)
    {
      object data;
      // Returns the master's boxed object for the given master OD index, or null on any error;
      // callers cast it to the expected DN_ type.
      if (EcMaster.SdoUploadMasterOd(wObIndex, PatchTimeout(EcDefaultSettings.MasterUnitMailboxTimeout), out data) != ECError.EC_NOERROR)
      {
        return null;
      }
      return data;
    }

    public byte[] SdoUploadByAddress(uint slaveAddress, ushort index, byte subidx, uint minSizeToRead, bool completeAccess = true)
    {
      return SdoUpload(_cache.GetSlaveId(slaveAddress), index, subidx, minSizeToRead, completeAccess);
    }

    ///<summary>
    /// Use only for testing purpose
    ///</summary>
    public byte[] SdoUpload(uint slaveId, ushort index, byte subidx, uint minSizeToRead, bool completeAccess = true)
    {
      if (EcMaster == null)
      {
        return null;
      }

      // Get device data
      uint abortCode;

      // The first attempt uses the requested size. A size error retries once with a 512-byte
      // buffer.
      byte[] rdBuf = new byte[minSizeToRead];
      ECError eRetVal = EcMaster.CoeSdoUpload(slaveId, index, subidx, rdBuf, (uint)rdBuf.Length, out abortCode, PatchTimeout(EcDefaultSettings.MasterUnitMailboxTimeout), (uint)(completeAccess ? 1 : 0));
      if ((eRetVal == ECError.EC_INVALIDSIZE) || (eRetVal == ECError.EC_MBXERR_INVALIDSIZE))
      {
        rdBuf = new byte[512];
        eRetVal = EcMaster.CoeSdoUpload(slaveId, index, subidx, rdBuf, (uint)rdBuf.Length, out abortCode, PatchTimeout(EcDefaultSettings.MasterUnitMailboxTimeout), (uint)(completeAccess ? 1 : 0));
      }
      if (eRetVal != ECError.EC_NOERROR)
      {
        return null;
      }

      //If we have result data shorter than "rdBuf" we only want to return the actual data
      if ((abortCode > 0) && ((uint)rdBuf.Length != abortCode))
      {
        byte[] tmpRes = new byte[abortCode];
        Array.Copy(rdBuf, tmpRes, (int)abortCode);
        return tmpRes;
      }

      return rdBuf;
    }

    public List<byte[]> ReadDiagnosisMessages()
    {
      var diagMsgs = new List<byte[]>();
      // Subindex 0 of 0x10F3 is read first; its low byte sets how many subindices follow.
      var cnt = SdoUpload(_cache.MasterSlaveId, 0x10F3, 0, 2, false);
      if (cnt == null)
      {
        return null;
      }

      // read all additional messages
      for (int i = 0; i < cnt[0] + 1; i++)
      {
        byte[] data = SdoUpload(_cache.MasterSlaveId, 0x10F3, (byte)i, 512, false);
        diagMsgs.Add(data);
      }

      return diagMsgs;
    }

    public List<byte[]> ReadDiagnosisMessagesFromSlave(uint stationAddress)
    {
      var diagMsgs = new List<byte[]>();
      // Same read sequence as ReadDiagnosisMessages, but addressed to a slave by its station
      // address instead of the master's own slave ID.
      var cnt = SdoUploadByAddress(stationAddress, 0x10F3, 0, 2, false);
      if (cnt == null)
      {
        return null;
      }

      // read all additional messages
      for (int i = 0; i < cnt[0] + 1; i++)
      {
        byte[] data = SdoUploadByAddress(stationAddress, 0x10F3, (byte)i, 512, false);
        diagMsgs.Add(data);
      }

      return diagMsgs;
    }

    /// <summary>
    /// No larger-buffer retry is made here. On success, abortCode gives the received byte count and
    /// exactly that many bytes are copied out; on failure, LastError holds the master's code and
    /// text.
    /// </summary>
    public bool SdoUpload(uint slaveStationAddr, ushort index, byte subidx, uint minSizeToRead, bool completeAccess, out byte[] data)
    {
      ClearLastError();
      data = null;
      if (EcMaster == null || minSizeToRead == 0)
      {
        return false;
      }

      // Get device data
      uint abortCode;

      byte[] rdBuf = new byte[minSizeToRead];
      ECError eRetVal = EcMaster.CoeSdoUpload(_cache.GetSlaveId(slaveStationAddr), index, subidx, rdBuf, (uint)rdBuf.Length, out abortCode, PatchTimeout(EcDefaultSettings.MasterUnitMailboxTimeout), (uint)(completeAccess ? 1 : 0));
      if (eRetVal != ECError.EC_NOERROR)
      {
        SetLastError(eRetVal);
        return false;
      }

      data = new byte[abortCode];
      Array.Copy(rdBuf, 0, data, 0, abortCode);

      return true;
    }

    /// <summary>
    /// Use only for testing purpose. Length of data is limited.
    /// </summary>
    public bool SdoDownload(uint slaveStationAddr, ushort index, byte subidx, bool completeAccess, byte[] buf)
    {
      // Clears LastError first, so after a true return it stays empty; an empty or null buffer
      // returns false without setting an error.
      ClearLastError();
      if (EcMaster == null || buf == null || buf.Length == 0)
      {
        return false;
      }

      // Get device data
      ECError eRetVal = EcMaster.CoeSdoDownload(_cache.GetSlaveId(slaveStationAddr), index, subidx, buf, (uint)buf.Length, PatchTimeout(EcDefaultSettings.MasterUnitMailboxTimeout), (uint)(completeAccess ? 1 : 0));
      if (eRetVal != ECError.EC_NOERROR)
      {
        SetLastError(eRetVal);
        return false;
      }

      return true;
    }

    public ushort[] GetOdObjectListByAddress(uint slaveStationAddr)
    {
      return GetOdObjectList(_cache.GetSlaveId(slaveStationAddr));
    }

    private ushort[] GetOdObjectList(uint slaveId)
    {
      if (EcMaster == null)
      {
        return null;
      }

      // Get OD list
      ushort[] arrayStartIndices;
      uint dwEntryCount;

      // Requests all object indices with room for 4096 entries, then returns only the dwEntryCount
      // entries the master filled in. Failures are logged as debug notifications and give null.
      ECError eRetVal = EcMaster.CoeGetOdList(slaveId, DN_EC_T_COE_ODLIST_TYPE.eALL_OBJ, out arrayStartIndices, 4096, out dwEntryCount, PatchTimeout(EcDefaultSettings.MasterUnitMailboxTimeout));
      if (eRetVal != ECError.EC_NOERROR)
      {
        AppInstance.Notify(EcCoreCode.EDebug, string.Format("CoeGetODList2() failed: {0} (ErrCode: 0x{1:X})", EcMaster.GetErrorText(eRetVal), eRetVal));
        return null;
      }

      ushort[] returnValue = new ushort[dwEntryCount];
      Array.Copy(arrayStartIndices, 0, returnValue, 0, dwEntryCount);

      return returnValue;
    }

    public bool IsSdoInfoSupported(uint slaveStationAddr)
    {
      if (EcMaster == null)
      {
        return false;
      }

      // Get OD list
      ushort[] arrayStartIndices;
      uint dwEntryCount;

      // Asks only for the list sizes; a successful reply is taken to mean the slave answers SDO
      // information requests.
      ECError eRetVal = EcMaster.CoeGetOdList(_cache.GetSlaveId(slaveStationAddr), DN_EC_T_COE_ODLIST_TYPE.eLIST_SIZE, out arrayStartIndices, 4096, out dwEntryCount, PatchTimeout(EcDefaultSettings.MasterUnitMailboxTimeout));
      return eRetVal == ECError.EC_NOERROR;
    }

    public bool MbxTferCreate(uint bufferSize, out IntPtr mbxTfer)
    {
      // The caller owns the created transfer handle and must release it with MbxTferDelete.
      ECError eRetVal = EcMaster.MbxTferCreate(bufferSize, out mbxTfer);
      if (eRetVal != ECError.EC_NOERROR)
      {
        AppInstance.Notify(EcCoreCode.EErrCreateMailboxTransferBufferFailed, GetErrorText(eRetVal), eRetVal);
        return false;
      }
      return true;
    }

    public void MbxTferDelete(IntPtr mbxTfer)
    {
      EcMaster.MbxTferDelete(mbxTfer);
    }

    internal EcCoeOdObject ReadCoeOdObjectByAddress(IntPtr pMbxTfer, ushort slaveStationAddr, ushort index, EcCoeOd od)
    {
      return ReadCoeOdObject(pMbxTfer, _cache.GetSlaveId(slaveStationAddr), index, od);
    }

    private EcCoeOdObject ReadCoeOdObject(IntPtr pMbxTfer, uint slaveId, ushort index, EcCoeOd od)
    {
      if (EcMaster == null)
      {
        return null;
      }

      DN_EC_T_COE_OBDESC objDesc;
      // The pMbxTfer handle comes from MbxTferCreate and is reused for each description request.
      ECError eRetVal = EcMaster.CoeGetObjectDescReq(pMbxTfer, slaveId, index, out objDesc, PatchTimeout(EcDefaultSettings.MasterUnitMailboxTimeout));
      if (eRetVal != ECError.EC_NOERROR)
      {
        AppInstance.Notify(EcCoreCode.EDebug, string.Format("CoeGetObjectDescReq() failed: {0} (ErrCode: 0x{1:X})", EcMaster.GetErrorText(eRetVal), eRetVal));
        return null;
      }

      // SubIdxCnt counts subindex 0 as well, so a maximum subindex of 4 gives 5.
      EcCoeOdObject coeOdObj = new EcCoeOdObject(od)
        {
          CoEDataTypeIdx = objDesc.wDataType,
          Name = objDesc.pchObName,
          Index = objDesc.wObIndex,
          SubIdxCnt = objDesc.byMaxNumSubIndex + 1u
        };

      return coeOdObj;
    }

    internal EcCoeOdEntry ReadCoeOdObjectEntryByAddress(IntPtr pMbxTfer, ushort slaveStationAddr, ushort index, byte subIndex, EcCoeOdObject coeObject)
    {
      return ReadCoeOdObjectEntry(pMbxTfer, _cache.GetSlaveId(slaveStationAddr), index, subIndex, coeObject);
    }

    private EcCoeOdEntry ReadCoeOdObjectEntry(IntPtr pMbxTfer, uint slaveId, ushort index, byte subIndex, EcCoeOdObject coeObject)
    {
      if (EcMaster == null)
      {
        return null;
      }

      DN_EC_T_COE_ENTRYDESC entryDesc;
      // Any failure returns null without a notification, unlike ReadCoeOdObject.
      ECError eRetVal = EcMaster.CoeGetEntryDescReq(pMbxTfer, slaveId, index, subIndex, 0xF, out entryDesc, PatchTimeout(EcDefaultSettings.MasterUnitMailboxTimeout));
      if (eRetVal != ECError.EC_NOERROR)
      {
        return null;
      }

      // The value type is mapped from the CoE data type index. The per-state access flags for
      // PreOp, SafeOp and Op are each derived from the same byObAccess bit field.
      EcCoeOdEntry coeOdEntry = new EcCoeOdEntry(coeObject)
      {
        BitSize = entryDesc.wBitLen,
        CoEDataTypeIdx = entryDesc.wDataType,
        Value = { Type = EcMasterTypeConverter.ConvertDataType((EDataTypes)entryDesc.wDataType) },
        Name = entryDesc.szObName,
        SubIndex = entryDesc.byObSubIndex,
        Flags =
        {
          RxPdoMapping = entryDesc.bRxPdoMapping, 
          TxPdoMapping = entryDesc.bTxPdoMapping,
          Backup = entryDesc.bObCanBeUsedForBackup,
          Setting = entryDesc.bObCanBeUsedForSettings,
          PreOpAccess = EcEniCoeOdEthercatStateHelper.GetAccess(EcEniEngine.EcEniCoeOdEthercatState.EPreop, entryDesc.byObAccess),
          SafeOpAccess = EcEniCoeOdEthercatStateHelper.GetAccess(EcEniEngine.EcEniCoeOdEthercatState.ESafeop, entryDesc.byObAccess),
          OpAccess = EcEniCoeOdEthercatStateHelper.GetAccess(EcEniEngine.EcEniCoeOdEthercatState.EOp, entryDesc.byObAccess)
        }
      };

      return coeOdEntry;
    }



    public List<uint> ReadModuleList(uint slaveId, bool completeAccessIsSupported, ushort idx)
    {
      // Reads the list uncached, as 32-bit entries.
      return SdoUploadList(null, slaveId, completeAccessIsSupported, idx, ESdoUploadListType.E32Bit);
    }

    #endregion Public part
  }
}
