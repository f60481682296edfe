/*
 * Caches what an EtherCAT master reports about itself and its slaves, and reads PDO descriptions
 * from a slave over CoE mailbox requests. Cache holds the master entry (Device), a list of slave
 * entries and the input and output process image buffers. Buffers must be sized by
 * AllocateProcessImage before UpdateProcessData(IMaster) fills them and GetProcessDataBits reads
 * them. SyncCache wraps one Cache behind a single lock and routes reads and writes through the
 * EGetType and ESetType enums, sending notifications only after the lock is released. PdoUpload
 * walks a slave's PDO objects with one mailbox transfer and then groups record entries under their
 * root names.
 */
namespace EcCore
{
    using EcEniEngine;
    using EcMasterDotNet;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;

    public partial class EcMasterUnit : IMasterNotifier, IDisposable
    {
        public partial class Cache
        {
            private bool GetSlaveErrorInfoInt(EcMasterUnit masterUnit, uint slaveStationAddr, out SlaveErr slaveErr,
                out EcEtherCatState curState, out EcEtherCatState reqState)
            {
                // Outputs get defined values first, so every early return leaves null and EUnknown
                // unless a branch overwrites them.
                slaveErr = null;
                curState = EcEtherCatState.EUnknown;
                reqState = EcEtherCatState.EUnknown;

                if (IsMasterVersionSmaller(Device.Version, "02.06.02.01", true))
                {
                    Od0X3000 od0X3000 = GetSlave0X3000Object(masterUnit, slaveStationAddr);

                    // An address of 0 or one missing from the table yields null, so the method
                    // returns false.
                    if (od0X3000 == null)
                    {
                        return false;
                    }

                    uint slaveId = od0X3000.SlaveId;
                    DN_EC_T_OBJ3XXX dnTObj3XXX =
                        (DN_EC_T_OBJ3XXX)masterUnit.SdoUploadMasterOd((ushort)(0x3000u + slaveId));

                    // A null upload or a cleared bEntryValid flag falls through to the final
                    // return false, leaving slaveErr null.
                    if (dnTObj3XXX != null &&
                        dnTObj3XXX.bEntryValid)
                    {
                        slaveErr = new SlaveErr()
                        {
                            ProcUnitErrCntr = dnTObj3XXX.byEcatProcUnitErrorCounter,
                            PdiErrorCntr = dnTObj3XXX.byPDIErrorCounter,
                            ErrCode = dnTObj3XXX.dwErrorCode,
                            LostLinkCntr = new[]
                            {
                                dnTObj3XXX.byLostLinkCounter0,
                                dnTObj3XXX.byLostLinkCounter1,
                                dnTObj3XXX.byLostLinkCounter2,
                                dnTObj3XXX.byLostLinkCounter3
                            },
                            FwdRxErrCntr = new[]
                            {
                                dnTObj3XXX.byFwdRxErrorCounter0,
                                dnTObj3XXX.byFwdRxErrorCounter1,
                                dnTObj3XXX.byFwdRxErrorCounter2,
                                dnTObj3XXX.byFwdRxErrorCounter3
                            },
                            InvalidFrameCntr = new[]
                            {
                                (byte)(dnTObj3XXX.wRxErrorCounter0 & 0xFF),
                                (byte)(dnTObj3XXX.wRxErrorCounter1 & 0xFF),
                                (byte)(dnTObj3XXX.wRxErrorCounter2 & 0xFF),
                                (byte)(dnTObj3XXX.wRxErrorCounter3 & 0xFF)
                            },
                            RxErrCntr = new[]
                            {
                                (byte)((dnTObj3XXX.wRxErrorCounter0 & 0xFF00) >> 8),
                                (byte)((dnTObj3XXX.wRxErrorCounter1 & 0xFF00) >> 8),
                                (byte)((dnTObj3XXX.wRxErrorCounter2 & 0xFF00) >> 8),
                                (byte)((dnTObj3XXX.wRxErrorCounter3 & 0xFF00) >> 8)
                            }
                        };

                        curState = EcMasterTypeConverter.ConvertState((DN_EC_T_STATE)dnTObj3XXX.dwCurState);
                        reqState = EcMasterTypeConverter.ConvertState((DN_EC_T_STATE)dnTObj3XXX.dwReqState);
                        return true;
                    }
                }
                else
                {
                    // GetSlaveState writes both states even when the statistics call fails, so a
                    // false return from this branch can still carry real states.
                    if (masterUnit.GetSlaveState(GetSlaveId(slaveStationAddr), out curState, out reqState))
                    {
                        DN_EC_T_SLVSTATISTICS_DESC statistics;
                        if (masterUnit.GetSlvStatistics(GetSlaveId(slaveStationAddr), out statistics) == ECError.EC_NOERROR)
                        {
                            slaveErr = new SlaveErr()
                            {
                                ProcUnitErrCntr = statistics.byEcatProcUnitErrorCounter,
                                PdiErrorCntr = statistics.byPDIErrorCounter,
                                ErrCode = statistics.wAlStatusCode,
                                LostLinkCntr = statistics.byLostLinkCounter,
                                FwdRxErrCntr = statistics.byFwdRxErrorCounter,
                                InvalidFrameCntr =
                                    new[]
                                    {
                                        (byte)(statistics.wRxErrorCounter[0] & 0xFF),
                                        (byte)(statistics.wRxErrorCounter[1] & 0xFF),
                                        (byte)(statistics.wRxErrorCounter[2] & 0xFF),
                                        (byte)(statistics.wRxErrorCounter[3] & 0xFF)
                                    },
                                RxErrCntr = new[]
                                {
                                    (byte)((statistics.wRxErrorCounter[0] & 0xFF00) >> 8),
                                    (byte)((statistics.wRxErrorCounter[1] & 0xFF00) >> 8),
                                    (byte)((statistics.wRxErrorCounter[2] & 0xFF00) >> 8),
                                    (byte)((statistics.wRxErrorCounter[3] & 0xFF00) >> 8)
                                }
                            };

                            return true;
                        }
                    }
                }

                return false;
            }

            /// <summary>
            /// Re-reads the current and requested state of every cached slave and stores them in
            /// place. Returns true when at least one state changed, which callers can use to decide
            /// on a slave state notification.
            /// </summary>
            public bool UpdateSlaveStates(EcMasterUnit masterUnit)
            {
                bool ret = false;

                foreach (SlaveElem slave in _slaves)
                {
                    EcEtherCatState curState;
                    EcEtherCatState reqState;

                    // A failed query stores EUnknown, and that counts as a change when the slave
                    // previously had a known state.
                    if (!masterUnit.GetSlaveState(slave.SlaveId, out curState, out reqState))
                    {
                        curState = EcEtherCatState.EUnknown;
                        reqState = EcEtherCatState.EUnknown;
                    }

                    if (slave.SlaveCurState != curState)
                    {
                        slave.SlaveCurState = curState;
                        ret = true;
                    }

                    if (slave.SlaveReqState != reqState)
                    {
                        slave.SlaveReqState = reqState;
                        ret = true;
                    }
                }

                return ret;
            }

            /// <summary>
            /// Holds the master's own data: its id, process variables, state, the lazily built
            /// 0x3000 lookup table, config CRC, version and info.
            /// </summary>
            public class MasterElem
            {
                public uint SlaveId;
                public ProcessVariable[] ProcessVariables = null;
                public EcEtherCatState State = EcEtherCatState.EUnknown;
                public Dictionary<uint, Od0X3000> Od0X3000Indices = null;

                public int ConfigCrc { get; set; }
                public string Version { get; set; }
                public MasterInfo Info { get; set; }

                public void Clear()
                {
                    SlaveId = 0;
                    ProcessVariables = null;
                    State = EcEtherCatState.EUnknown;
                    Od0X3000Indices = null;
                    ConfigCrc = 0;
                    Version = null;
                    Info = null;
                }

                /// <summary>
                /// Assigns field by field. ProcessVariables, Od0X3000Indices and Info are reference
                /// types, so both entries then point at the same array, dictionary and info object.
                /// </summary>
                public void Copy(MasterElem e)
                {
                    SlaveId = e.SlaveId;
                    ProcessVariables = e.ProcessVariables;
                    State = e.State;
                    Od0X3000Indices = e.Od0X3000Indices;
                    ConfigCrc = e.ConfigCrc;
                    Version = e.Version;
                    Info = e.Info;
                }
            }

            /// <summary>
            /// One slave's cached entry. The lookups in Cache match slaves by StationAddress, and
            /// the first match in _slaves wins.
            /// </summary>
            private class SlaveElem
            {
                public uint StationAddress;
                public uint SlaveId;
                public bool IsUnmanaged;
                public ProcessVariable[] ProcessVariables;
                public SlaveErr SlaveErr = null;
                public EcEtherCatState SlaveCurState = EcEtherCatState.EUnknown;
                public EcEtherCatState SlaveReqState = EcEtherCatState.EUnknown;
            }
            
            /// <summary>
            /// Station address 0 selects the master's own variables. Otherwise the first slave with
            /// that address supplies its array, and that array may itself be null while the method
            /// still returns true. Returns false when no slave list exists or the address is
            /// unknown.
            /// </summary>
            public bool GetProcessVariables(ushort slaveStationAddr, out ProcessVariable[] processVariables)
            {
                processVariables = null;

                if (_slaves == null)
                {
                    return false;
                }

                if (slaveStationAddr == 0)
                {
                    processVariables = Device.ProcessVariables;
                    return true;
                }

                foreach (SlaveElem slave in _slaves)
                {
                    if (slave.StationAddress == slaveStationAddr)
                    {
                        processVariables = slave.ProcessVariables;
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Computes the process image size in bytes for one direction from the highest bit any
            /// matching variable reaches. For example, a variable at bit offset 100 with 16 bits
            /// ends at bit 116, and (116 + 7) / 8 gives 15 bytes. Returns 0 when there are no
            /// slaves or no matching variables.
            /// </summary>
            private uint DetermineProcessImageSize(bool isInputData)
            {
                if (_slaves == null)
                {
                    return 0;
                }

                uint pdSize = 0;

                foreach (SlaveElem slave in _slaves)
                {
                    if (slave.ProcessVariables != null)
                    {
                        foreach (ProcessVariable variable in slave.ProcessVariables)
                        {
                            if (variable.IsInputData == isInputData)
                            {
                                uint varSize = (uint)(variable.BitOffs + variable.BitSize);

                                if (varSize > pdSize)
                                {
                                    pdSize = varSize;
                                }
                            }
                        }
                    }
                }

                return (pdSize + 7) / 8;
            }

            public uint GetSlaveCount()
            {
                return (uint)_slaves.Count;
            }
            
            /// <summary>
            /// Address 0 maps to the master's id. An address matching no slave gives 0 through
            /// FirstOrDefault, which is indistinguishable from a slave whose id is 0.
            /// </summary>
            public uint GetSlaveId(uint wStationAddress)
            {
                if (wStationAddress == 0)
                {
                    return Device.SlaveId;
                }

                return (from slave in _slaves where slave.StationAddress == wStationAddress select slave.SlaveId)
                    .FirstOrDefault();
            }

            /// <summary>
            /// The master (address 0) and unknown addresses both report false.
            /// </summary>
            public bool IsSlaveUnmanaged(uint wStationAddress)
            {
                if (wStationAddress == 0)
                {
                    return false;
                }

                return (from slave in _slaves where slave.StationAddress == wStationAddress select slave.IsUnmanaged)
                    .FirstOrDefault();
            }
            
            /// <summary>
            /// Returns the cached 0x3000 data for a station address, or null for address 0 or an
            /// unknown address. On the first call it builds the table on Device, keyed by each
            /// entry's physical address. For example, the entry read at id 2 with wPhysAddr 1003 is
            /// stored under 1003 with SlaveId 2. The table stays until Device is cleared.
            /// </summary>
            public Od0X3000 GetSlave0X3000Object(EcMasterUnit masterUnit, uint wStationAddress)
            {
                if (wStationAddress == 0)
                {
                    return null;
                }

                if (Device.Od0X3000Indices == null)
                {
                    Device.Od0X3000Indices = new Dictionary<uint, Od0X3000>();

                    // Reads master objects 0x3000, 0x3001 and so on, one per cached slave, and
                    // stops at the first null or invalid entry. Slaves after that point never get
                    // a table entry.
                    for (uint id = 0; id < _slaves.Count; id++)
                    {
                        DN_EC_T_OBJ3XXX dnTObj3XXX =
                            (DN_EC_T_OBJ3XXX)
                                masterUnit.SdoUploadMasterOd((ushort)(0x3000u + id));

                        if (dnTObj3XXX == null)
                        {
                            break;
                        }

                        if (!dnTObj3XXX.bEntryValid)
                        {
                            break;
                        }

                        Device.Od0X3000Indices[dnTObj3XXX.wPhysAddr] = new Od0X3000()
                        {
                            SlaveId = id,
                            VendorId = dnTObj3XXX.dwVendorID,
                            ProductCode = dnTObj3XXX.dwProductCode,
                            RevisionNo = dnTObj3XXX.dwRevisionNo,
                            MbxAoeSupport = (dnTObj3XXX.wMbxSupportedProtocols & 0x01) != 0,
                            MbxCoeSupport = (dnTObj3XXX.wMbxSupportedProtocols & 0x04) != 0,
                            MbxFoeSupport = (dnTObj3XXX.wMbxSupportedProtocols & 0x08) != 0,
                            PortDescriptor = dnTObj3XXX.byPortDescriptor,
                            DcSupport = dnTObj3XXX.bDCSupport,
                            SyncPulseActive = dnTObj3XXX.bSyncPulseActive,
                            DcSync0Period = dnTObj3XXX.dwDCSync0Period,
                            DcSync1Period = dnTObj3XXX.dwDCSync1Period
                        };

                        if (IsMasterVersionSmaller(Device.Version, "02.06.00.00",
                            false))
                        {
                            Device.Od0X3000Indices[dnTObj3XXX.wPhysAddr].MbxCoeSupport = dnTObj3XXX.bMailboxSupport;
                            Device.Od0X3000Indices[dnTObj3XXX.wPhysAddr].MbxFoeSupport = dnTObj3XXX.bMailboxSupport;
                        }
                    }
                }

                if (Device.Od0X3000Indices.ContainsKey(wStationAddress))
                {
                    return Device.Od0X3000Indices[wStationAddress];
                }

                return null;
            }

            /// <summary>
            /// Sizes the process image buffers. Sizes reported in RegisterResults are preferred
            /// when present and non-zero. Otherwise they are derived from the cached variables by
            /// DetermineProcessImageSize. Both buffers are replaced by new zero-filled arrays, so
            /// earlier data is dropped.
            /// </summary>
            public void AllocateProcessImage(EcMasterUnit masterUnit)
            {
                _processImageInputSize =
                    masterUnit.RegisterResults != null && masterUnit.RegisterResults.dwPDInSize > 0
                        ? masterUnit.RegisterResults.dwPDInSize
                        : DetermineProcessImageSize(true);
                _processImageOutputSize = masterUnit.RegisterResults != null && masterUnit.RegisterResults.dwPDOutSize > 0
                    ? masterUnit.RegisterResults.dwPDOutSize
                    : DetermineProcessImageSize(false);

                _processImageInputBuffer = new byte[_processImageInputSize];
                _processImageOutputBuffer = new byte[_processImageOutputSize];
            }

            /// <summary>
            /// Takes the other cache's buffer references and sizes, so both caches then share the
            /// same arrays.
            /// </summary>
            public void UpdateProcessData(Cache cache)
            {
                // Update PD buffers
                _processImageInputSize = cache._processImageInputSize;
                _processImageInputBuffer = cache._processImageInputBuffer;
                _processImageOutputSize = cache._processImageOutputSize;
                _processImageOutputBuffer = cache._processImageOutputBuffer;
            }

            /// <summary>
            /// Marks the first matching variable of the slave as forced and sends a variables tab
            /// notification. A variable matches when its bit offset is equal and its direction
            /// agrees: output true selects variables whose IsInputData is false. Nothing is sent
            /// when no variable matches.
            /// </summary>
            public void SetForceFlag(EcMasterUnit masterUnit, uint slaveStationAddr, bool output, uint bitOffset)
            {
                foreach (SlaveElem slave in _slaves)
                {
                    if (slave.StationAddress == slaveStationAddr && slave.ProcessVariables != null)
                    {
                        foreach (ProcessVariable variable in slave.ProcessVariables)
                        {
                            if (variable.BitOffs == bitOffset && variable.IsInputData != output)
                            {
                                variable.IsForced = true;
                                masterUnit.SendGenericNotification(NotificationCode.EOnVariablesTabChanged, null);
                                return;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Uses the same match rule as SetForceFlag but clears IsForced. It acts on the first
            /// match only and sends a notification only when something matched.
            /// </summary>
            public void ReleaseForceFlag(EcMasterUnit masterUnit, uint slaveStationAddr, bool output, uint bitOffset)
            {
                foreach (SlaveElem slave in _slaves)
                {
                    if (slave.StationAddress == slaveStationAddr && slave.ProcessVariables != null)
                    {
                        foreach (ProcessVariable variable in slave.ProcessVariables)
                        {
                            if (variable.BitOffs == bitOffset && variable.IsInputData != output)
                            {
                                variable.IsForced = false;
                                masterUnit.SendGenericNotification(NotificationCode.EOnVariablesTabChanged, null);
                                return;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Clears the force flag on every variable of every slave and always sends one
            /// notification, even when nothing was forced.
            /// </summary>
            public void ReleaseAllForceFlags(EcMasterUnit masterUnit)
            {
                foreach (SlaveElem slave in _slaves)
                {
                    if (slave.ProcessVariables != null)
                    {
                        foreach (ProcessVariable variable in slave.ProcessVariables)
                        {
                            variable.IsForced = false;
                        }
                    }
                }

                masterUnit.SendGenericNotification(NotificationCode.EOnVariablesTabChanged, null);
            }

            /// <summary>
            /// Sets IsInWatchlist on the first variable matching the address, direction and bit
            /// offset, using the same rule as SetForceFlag.
            /// </summary>
            public void AddToWatchlist(EcMasterUnit masterUnit, uint slaveStationAddr, bool output, uint bitOffset)
            {
                foreach (SlaveElem slave in _slaves)
                {
                    if (slave.StationAddress == slaveStationAddr && slave.ProcessVariables != null)
                    {
                        foreach (ProcessVariable variable in slave.ProcessVariables)
                        {
                            if (variable.BitOffs == bitOffset && variable.IsInputData != output)
                            {
                                variable.IsInWatchlist = true;
                                masterUnit.SendGenericNotification(NotificationCode.EOnVariablesTabChanged, null);
                                return;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Clears IsInWatchlist on the first matching variable and sends a notification only on
            /// a match.
            /// </summary>
            public void RemoveFromWatchlist(EcMasterUnit masterUnit, uint slaveStationAddr, bool output, uint bitOffset)
            {
                foreach (SlaveElem slave in _slaves)
                {
                    if (slave.StationAddress == slaveStationAddr && slave.ProcessVariables != null)
                    {
                        foreach (ProcessVariable variable in slave.ProcessVariables)
                        {
                            if (variable.BitOffs == bitOffset && variable.IsInputData != output)
                            {
                                variable.IsInWatchlist = false;
                                masterUnit.SendGenericNotification(NotificationCode.EOnVariablesTabChanged, null);
                                return;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Reads the output and then the input image from the master at offset 0 into the
            /// preallocated buffers. Empty or unallocated buffers are skipped. Returns true if at
            /// least one of the two reads succeeded, so a true result does not mean both are
            /// current.
            /// </summary>
            public bool UpdateProcessData(IMaster master, uint timeout)
            {
                bool retVal = false;

                if (_processImageOutputBuffer != null && _processImageOutputBuffer.Length > 0 &&
                    master.GetProcessData(true, 0, _processImageOutputBuffer, _processImageOutputSize, timeout) ==
                    ECError.EC_NOERROR)
                {
                    retVal = true;
                }

                if (_processImageInputBuffer != null && _processImageInputBuffer.Length > 0 &&
                    master.GetProcessData(false, 0, _processImageInputBuffer, _processImageInputSize, timeout) ==
                    ECError.EC_NOERROR)
                {
                    retVal = true;
                }

                return retVal;
            }

            /// <summary>
            /// Passes the output or input image, the bit offset and the bit length to
            /// CMyApp.GetPdBits, which fills pbyDataDst. Returns false with pbyDataDst null when
            /// the chosen buffer was never allocated.
            /// </summary>
            public bool GetProcessDataBits(bool bOutputData, uint dwBitOffsetPd, out byte[] pbyDataDst,
                uint dwBitLengthDst)
            {
                pbyDataDst = null;

                if (bOutputData && _processImageOutputBuffer != null)
                {
                    CMyApp.GetPdBits(_processImageOutputBuffer, dwBitOffsetPd, dwBitLengthDst, out pbyDataDst);
                    return true;
                }

                if (!bOutputData && _processImageInputBuffer != null)
                {
                    CMyApp.GetPdBits(_processImageInputBuffer, dwBitOffsetPd, dwBitLengthDst, out pbyDataDst);
                    return true;
                }

                return false;
            }
        }
        /// <summary>
        /// Thread-safe front for one Cache. Every read and write goes through _lock, and
        /// notifications raised by Update are sent after the lock is released.
        /// </summary>
        public class SyncCache
        {
            public enum EGetType
            {
                ECache,
                EGetSlaveCount,
                ESlaveId,
                EIsSlaveUnmanaged,
                EReqSlaveState,
                ECurSlaveState,
                ESlave0X3000Object,
                EMasterState,
                EMasterVersion,
                EMasterInfo,
                EMasterCrc32ConfigCheckSum,
                ESlaveErrorInfo,
                EProcessVariables,
                EProcessDataBits,
            }

            public enum ESetType
            {
                EClear,
                ECache,
                EMasterState,
                EUpdateProcessData,
                EUpdateSlaveStates,
                EUpdateMasterInfo,
                EUpdateSlaveErrDataAndState,
                ESetForceFlag,
                EReleaseForceFlag,
                EReleaseAllForceFlags,
                EAddToWatchlist,
                ERemoveFromWatchlist
            }

            private readonly object _lock = new object();
            private Cache _cache = new Cache();
            public DateTime LastReset { get; private set; }

            /// <summary>
            /// Dispatches a read on the cache under the lock. Argument types must match exactly,
            /// because unboxing a boxed int as uint throws InvalidCastException. ESlaveId and
            /// EIsSlaveUnmanaged need a uint address, the state queries a ushort,
            /// ESlave0X3000Object a uint address plus the EcMasterUnit, and EProcessDataBits a
            /// bool, a uint offset and a uint length.
            /// </summary>
            public object Get(EGetType type, params object[] args)
            {
                lock (_lock)
                {
                    switch (type)
                    {
                        case EGetType.ECache:
                            return _cache.Clone();
                        case EGetType.EGetSlaveCount:
                            return _cache.GetSlaveCount();
                        case EGetType.ESlaveId:
                            return _cache.GetSlaveId((uint)args[0]);
                        case EGetType.EIsSlaveUnmanaged:
                            return _cache.IsSlaveUnmanaged((uint)args[0]);
                        case EGetType.EReqSlaveState:
                        case EGetType.ECurSlaveState:
                            // A failed state lookup reports EUnknown rather than null, so callers
                            // of both state types always get an EcEtherCatState.
                            if (_cache.GetSlaveStateByAddress((ushort)args[0], out var curState, out var reqState))
                            {
                                return type == EGetType.EReqSlaveState ? reqState : curState;
                            }

                            return EcEtherCatState.EUnknown;
                        case EGetType.ESlave0X3000Object:
                            return _cache.GetSlave0X3000Object((EcMasterUnit)args[1], (uint)args[0]);
                        case EGetType.EMasterState:
                            return _cache.Device.State;
                        case EGetType.EMasterVersion:
                            return _cache.Device.Version;
                        case EGetType.EMasterInfo:
                            return _cache.Device.Info;
                        case EGetType.EMasterCrc32ConfigCheckSum:
                            return _cache.Device.ConfigCrc;
                        case EGetType.ESlaveErrorInfo:
                            // ESlaveErrorInfo, EProcessVariables and EProcessDataBits return null
                            // on failure, so callers must check before casting to a value type.
                            if (_cache.GetSlaveErrorInfo((uint)args[0], out var si))
                            {
                                return si;
                            }

                            return null;
                        case EGetType.EProcessVariables:
                            if (_cache.GetProcessVariables((ushort)args[0], out var pv))
                            {
                                return pv;
                            }

                            return null;
                        case EGetType.EProcessDataBits:
                            if (_cache.GetProcessDataBits((bool)args[0], (uint)args[1], out var db, (uint)args[2]))
                            {
                                return db;
                            }

                            return null;
                        default:
                            return null;
                    }
                }
            }

            /// <summary>
            /// Applies a change to the cache under the lock and records which notifications it
            /// needs, then sends them after the lock is released. ECache replaces the whole cache
            /// and resets LastReset. EMasterState and EUpdateMasterInfo notify only when the master
            /// state actually changes.
            /// </summary>
            public void Update(EcMasterUnit masterUnit, ESetType type, params object[] args)
            {
                bool sendSlaveStateChangesNotification = false;
                bool sendMasterStateNotification = false;

                lock (_lock)
                {
                    switch (type)
                    {
                        case ESetType.EClear:
                            _cache.Clear();
                            break;
                        case ESetType.ECache:
                            // Swaps in the supplied cache object itself. LastReset becomes the
                            // time of this swap.
                            _cache = (Cache)args[0];
                            sendSlaveStateChangesNotification = true;
                            LastReset = DateTime.Now;
                            break;
                        case ESetType.EUpdateSlaveStates:
                        case ESetType.EUpdateSlaveErrDataAndState:
                            Cache argCacheU = (Cache)args[0];
                            // A snapshot is accepted only if its CloneTime is not earlier than
                            // LastReset, so a snapshot taken before the last replacement is
                            // discarded. LastReset starts at DateTime.MinValue, so the first
                            // snapshot always passes.
                            if (LastReset.CompareTo(argCacheU.CloneTime) <= 0)
                            {
                                _cache = argCacheU;
                                sendSlaveStateChangesNotification = true;
                                LastReset = DateTime.Now;
                            }

                            break;
                        case ESetType.EUpdateMasterInfo:
                            Cache argCacheM = (Cache)args[0];
                            if (LastReset.CompareTo(argCacheM.CloneTime) <= 0)
                            {
                                // Only the master info and state are taken from the snapshot, and
                                // the slave data stays as is.
                                _cache.Device.Info = argCacheM.Device.Info;

                                if (_cache.Device.State != argCacheM.Device.State)
                                {
                                    _cache.Device.State = argCacheM.Device.State;
                                    sendMasterStateNotification = true;
                                }
                            }

                            break;
                        case ESetType.EMasterState:
                            EcEtherCatState ms = (EcEtherCatState)args[0];
                            if (_cache.Device.State != ms)
                            {
                                _cache.Device.State = ms;
                                sendMasterStateNotification = true;
                            }

                            break;
                        case ESetType.EUpdateProcessData:
                            _cache.UpdateProcessData((Cache)args[0]);
                            break;
                        case ESetType.ESetForceFlag:
                            _cache.SetForceFlag(masterUnit, (uint)args[0], (bool)args[1], (uint)args[2]);
                            break;
                        case ESetType.EReleaseForceFlag:
                            _cache.ReleaseForceFlag(masterUnit, (uint)args[0], (bool)args[1], (uint)args[2]);
                            break;
                        case ESetType.EReleaseAllForceFlags:
                            _cache.ReleaseAllForceFlags(masterUnit);
                            break;
                        case ESetType.EAddToWatchlist:
                            _cache.AddToWatchlist(masterUnit, (uint)args[0], (bool)args[1], (uint)args[2]);
                            break;
                        case ESetType.ERemoveFromWatchlist:
                            _cache.RemoveFromWatchlist(masterUnit, (uint)args[0], (bool)args[1], (uint)args[2]);
                            break;
                    }
                }

                // ECache reports both the master state and slave changes, and the slave update
                // types report slave changes only. Process data changes are announced only when no
                // slave notification is pending.
                if (sendSlaveStateChangesNotification)
                {
                    if (type == ESetType.ECache)
                    {
                        masterUnit.SendGenericNotification(NotificationCode.EMasterStateChanged,
                            _cache.Device.State);
                        masterUnit.SendGenericNotification(NotificationCode.ESlaveStateChanged, null);
                    }
                    else if (type == ESetType.EUpdateSlaveStates || type == ESetType.EUpdateSlaveErrDataAndState)
                    {
                        masterUnit.SendGenericNotification(NotificationCode.ESlaveStateChanged, null);
                    }
                }
                else if (type == ESetType.EUpdateProcessData)
                {
                    masterUnit.SendGenericNotification(NotificationCode.EProcessDataChanged, null);
                }

                if (sendMasterStateNotification)
                {
                    masterUnit.SendGenericNotification(NotificationCode.EMasterStateChanged, _cache.Device.State);
                }
            }

            public uint GetSlaveId(uint wStationAddress)
            {
                return (uint)Get(EGetType.ESlaveId, wStationAddress);
            }

            /// <summary>
            /// Reads the master's slave id directly under the lock, without going through Get.
            /// </summary>
            public uint MasterSlaveId
            {
                get
                {
                    lock (_lock)
                    {
                        return _cache.Device.SlaveId;
                    }
                }

            }
        }
        private partial class PdoUpload
        {
            /// <summary>
            /// Supplies the mailbox transfer calls, object dictionary reads and timeouts used by
            /// every request below.
            /// </summary>
            private readonly EcMasterUnit _ecMasterUnit;

            public PdoUpload(EcMasterUnit ecMasterUnit)
            {
                _ecMasterUnit = ecMasterUnit;
            }

            /// <summary>
            /// Reads the slave's PDO list in three progress steps. The SM mapping goes into slots,
            /// then the PDO objects are read in two passes (true, then false) over one 256-byte
            /// mailbox transfer, and the list is sorted by SM mapping and given root names. Returns
            /// null when the transfer cannot be created or the progress bar's Update returns false.
            /// </summary>
            public List<Pdo> ReadPdoInfo(uint slaveId, bool completeAccessIsSupported)
            {
                using (EcProgressBar bar = EcProgressBar.Create(3))
                {
                    List<Pdo> pdoList = new List<Pdo>();

                    if (!bar.Update())
                    {
                        return null;
                    }

                    Dictionary<uint, uint> slots = new Dictionary<uint, uint>();
                    ReadSmMapping(slaveId, completeAccessIsSupported, slots);

                    if (!_ecMasterUnit.MbxTferCreate(256, out IntPtr pMbxTfer))
                    {
                        return null;
                    }

                    // The transfer exists from here on, so each early exit deletes it before
                    // returning.
                    if (!bar.Update())
                    {
                        _ecMasterUnit.MbxTferDelete(pMbxTfer);
                        return null;
                    }

                    ReadPdoFromIdx(pMbxTfer, slaveId, completeAccessIsSupported, slots, pdoList, true);

                    if (!bar.Update())
                    {
                        _ecMasterUnit.MbxTferDelete(pMbxTfer);
                        return null;
                    }

                    ReadPdoFromIdx(pMbxTfer, slaveId, completeAccessIsSupported, slots, pdoList, false);

                    _ecMasterUnit.MbxTferDelete(pMbxTfer);

                    SortPdosBySmMapping(slots, pdoList);
                    SetRootVarNames(pdoList);
                    return pdoList;
                }
            }

            /// <summary>
            /// Groups entries that follow a record entry under that record. A named, typed entry
            /// with BitLen 240 starts a record, and any later named, typed entry ends it. Unnamed
            /// entries in between become children. For example, A (record), B (unnamed), C (16
            /// bits) gives B the parent A and C none. Each child is renamed "---" and takes the
            /// parent's index with subindex 1, and parent and child get the parent's name as
            /// RootVarName.
            /// </summary>
            private static void SetRootVarNames(List<Pdo> pdoList)
            {
                List<PdoEntryParent> allPdoEntryParents = new List<PdoEntryParent>();

                foreach (Pdo pdo in pdoList)
                {
                    PdoEntry parentRoot = null;

                    foreach (PdoEntry entry in pdo.Entries)
                    {
                        if (!string.IsNullOrEmpty(entry.Name) && !string.IsNullOrEmpty(entry.Datatype))
                        {
                            if (entry.BitLen == 240) // record
                            {
                                parentRoot = entry;
                            }
                            else
                            {
                                parentRoot = null;
                            }
                        }

                        // The record entry itself is stored with a null parent, so only the
                        // entries following it are treated as children.
                        allPdoEntryParents.Add(new PdoEntryParent()
                        {
                            PdoEntry = entry,
                            Parent = entry == parentRoot ? null : parentRoot
                        });
                    }
                }

                // Nothing changes when no entry has a parent.
                if (allPdoEntryParents.All(p => p.Parent == null))
                {
                    return;
                }

                foreach (Pdo pdo in pdoList)
                {
                    foreach (PdoEntry pdoEntry in pdo.Entries)
                    {
                        // Looks up each entry's pairing by reference.
                        PdoEntryParent pep = allPdoEntryParents.FirstOrDefault(e => e.PdoEntry == pdoEntry);

                        if (pep != null && pep.Parent != null)
                        {
                            pep.PdoEntry.Name = "---";
                            pep.PdoEntry.Index = pep.Parent.Index;
                            pep.PdoEntry.Subindex = 1;
                            pep.PdoEntry.RootVarName = pep.Parent.Name;
                            pep.Parent.RootVarName = pep.Parent.Name;
                        }
                    }
                }
            }

            /// <summary>
            /// Replaces the PDO name with the object name from the slave's CoE object description.
            /// On any error the existing name is kept.
            /// </summary>
            private void UpdatePdo(IntPtr pMbxTfer, uint slaveId, Pdo pdo)
            {
                if (_ecMasterUnit.EcMaster.CoeGetObjectDescReq(pMbxTfer, slaveId, (ushort)pdo.Index,
                    out DN_EC_T_COE_OBDESC coeObject,
                    _ecMasterUnit.PatchTimeout(EcDefaultSettings.MasterUnitMailboxTimeout)) != ECError.EC_NOERROR)
                {
                    return;
                }

                pdo.Name = coeObject.pchObName;
            }

            /// <summary>
            /// Overwrites the entry's name, bit length and data type name from the slave's CoE
            /// entry description. On error the entry is left untouched.
            /// </summary>
            private void UpdatePdoEntry(IntPtr pMbxTfer, uint slaveId, PdoEntry pdoEntry)
            {
                if (_ecMasterUnit.EcMaster.CoeGetEntryDescReq(pMbxTfer, slaveId, (ushort)pdoEntry.Index,
                    (byte)pdoEntry.Subindex, 0x0F, out
                        DN_EC_T_COE_ENTRYDESC coeEntry,
                    _ecMasterUnit.PatchTimeout(EcDefaultSettings.MasterUnitMailboxTimeout)) != ECError.EC_NOERROR)
                {
                    return;
                }

                if (pdoEntry.BitLen != coeEntry.wBitLen)
                {
                    EcEniCoeOdDataType dataType =
                        EcMasterTypeConverter.ConvertDataType((EDataTypes)coeEntry.wDataType);

                    // A 1-bit mapped entry whose description reports an 8-bit UNSIGNED8 keeps its
                    // length of 1. Any other mismatch takes the description's length.
                    if (pdoEntry.BitLen == 1 && coeEntry.wBitLen == 8 &&
                        dataType == EcEniCoeOdDataType.EUnsigned8)
                    {
                        coeEntry.wBitLen = 1;
                    }
                }

                pdoEntry.Name = coeEntry.szObName;
                pdoEntry.BitLen = coeEntry.wBitLen;
                pdoEntry.Datatype =
                    EcEniCoeOdDataTypeHelper.GetName(
                        EcMasterTypeConverter.ConvertDataType((EDataTypes)coeEntry.wDataType));
            }

            /// <summary>
            /// Builds the inclusive index range fromIdx..toIdx and keeps only the indices present
            /// in the slave's object list. For example, 0x1600..0x1603 with an object list holding
            /// 0x1600 and 0x1602 gives those two. When the slave returns no object list, the full
            /// range is returned unfiltered.
            /// </summary>
            private ushort[] CreateIdxList(uint slaveId, ushort fromIdx, ushort toIdx)
            {
                List<ushort> allIdx = new List<ushort>();

                for (ushort idx = fromIdx; idx <= toIdx; idx++)
                {
                    allIdx.Add(idx);
                }

                ushort[] odListMbx = _ecMasterUnit.GetOdObjectList(slaveId);

                if (odListMbx == null || odListMbx.Length == 0)
                {
                    return allIdx.ToArray();
                }

                List<ushort> retIdx = new List<ushort>();

                foreach (ushort objIdx in allIdx)
                {
                    if (odListMbx.Any(idx => idx == objIdx))
                    {
                        retIdx.Add(objIdx);
                    }
                }

                return retIdx.ToArray();
            }
        }
    }
}
