/*
 * Builds process-data object lists from a slave's object dictionary and wraps an IMaster with call
 * logging. The nested PdoUpload helpers fill a PDO-to-sync-manager map from objects 0x1C00 and
 * 0x1C10 onward, upload mapping objects to build Pdo entries, and reorder the Pdo list by that
 * map. ReadPdoFromIdx and SortPdosBySmMapping both read the shared smMapping dictionary, so
 * ReadSmMapping must fill it first for Sm values and ordering to apply. MasterWithLogging forwards
 * each call to the wrapped master, and most calls are bracketed by Enter and Leave. Those two
 * methods log under one call id and pass failure codes to a notifier.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using EcEniEngine;
using EcMasterDotNet;

namespace EcCore
{
    public partial class EcMasterUnit
    {
        private partial class PdoUpload
        {
            /// <summary>
            /// Uploads each mapping object in the input or output index range. Each mapping object
            /// that answers becomes one Pdo holding one PdoEntry per mapped 32-bit value. Finished
            /// Pdos are appended to pdos, and smMapping is only read here.
            /// </summary>
            private void ReadPdoFromIdx(IntPtr pMbxTfer, uint slaveId, bool completeAccessIsSupported,
                Dictionary<uint, uint> smMapping, List<Pdo> pdos, bool inputPdo)
            {
                // Input PDOs come from mapping objects 0x1A00 to 0x1BFF and output PDOs from
                // 0x1600 to 0x17FF, the CoE transmit and receive mapping ranges.
                var idxList = inputPdo ? CreateIdxList(slaveId, 0x1A00, 0x1BFF) : CreateIdxList(slaveId, 0x1600, 0x17FF);

                // The progress bar has one step per candidate index and is disposed when the loop
                // ends or a cancel returns early.
                using (var pb = EcProgressBar.Create(idxList.Length))
                {
                    // One dictionary is shared by every SdoUploadList call in this loop rather
                    // than created per object.
                    var stringUploadMapDict = new Dictionary<ushort, List<uint>>();

                    foreach (var pdoMappingObjectId in idxList)
                    {
                        // update progress window
                        if (!pb.Update()) break;

                        // A null result means this index gave no entry list, so no Pdo is created
                        // for it and the loop moves on to the next index.
                        var entries = _ecMasterUnit.SdoUploadList(stringUploadMapDict, slaveId,
                            completeAccessIsSupported, pdoMappingObjectId, ESdoUploadListType.E32Bit);

                        if (entries != null)
                        {
                            var pdo = new Pdo
                            {
                                Name = string.Format("0x{0:X4}:00", pdoMappingObjectId),
                                Index = pdoMappingObjectId,
                                IsInput = inputPdo,
                                Entries = new List<PdoEntry>()
                            };

                            // UpdatePdo is called before the entries are added, so at that point
                            // the Pdo still has an empty entry list.
                            UpdatePdo(pMbxTfer, slaveId, pdo);

                            // A mapping object that no sync manager assigns keeps its default Sm.
                            if (smMapping.ContainsKey(pdoMappingObjectId))
                            {
                                pdo.Sm = smMapping[pdoMappingObjectId];
                            }

                            foreach (var entry in entries)
                            {
                                // The 32-bit entry is split by byte using host byte order. For
                                // example, 0x60410010 on a little-endian host gives bytes 10 00 41
                                // 60. That is a bit length of 16, subindex 0 and index 0x6041.
                                var bytes = BitConverter.GetBytes(entry);
                                var index = BitConverter.ToUInt16(bytes, 2);
                                var subindex = bytes[1];
                                var bitLength = bytes[0];

                                // Index 0 with subindex 0 is kept as an unnamed entry with no data
                                // type. It only preserves the bit length and is never passed to
                                // UpdatePdoEntry.
                                if ((index == 0) && (subindex == 0))
                                {
                                    pdo.Entries.Add(new PdoEntry {Name = "", Index = 0, Subindex = 0, Datatype = null, BitLen = bitLength});
                                }
                                else
                                {
                                    // The data type starts as unknown and the name as the hex
                                    // index and subindex, before UpdatePdoEntry is called with the
                                    // entry.
                                    var pdoEntry = new PdoEntry
                                    {
                                        Name = string.Format("0x{0:X4}:{1:X2}", index, subindex),
                                        Index = index,
                                        Subindex = subindex,
                                        Datatype = EcEniCoeOdDataTypeHelper.GetName(EcEniCoeOdDataType.EUnknown),
                                        BitLen = bitLength
                                    };

                                    UpdatePdoEntry(pMbxTfer, slaveId, pdoEntry);
                                    pdo.Entries.Add(pdoEntry);

                                    // A cancel here returns before the current Pdo is added, so
                                    // pdos holds only Pdos whose entries were all read.
                                    if (EcProgressBar.WasCancelPressed()) return;
                                }
                            }

                            // The Pdo is added only after all its entries, so a partly read Pdo
                            // never reaches the list.
                            pdos.Add(pdo);

                            if (EcProgressBar.WasCancelPressed()) return;
                        }
                    }
                }
            }

            /// <summary>
            /// Fills smMapping with mapping object index to sync manager number, taken from the
            /// sync manager assignment objects of one slave.
            /// </summary>
            private void ReadSmMapping(uint slaveId, bool completeAccessIsSupported,
                Dictionary<uint, uint> smMapping)
            {
                // Each 8-bit value at position i of object 0x1C00 describes sync manager i, and
                // that position selects assignment object 0x1C10 + i.
                var syncManagerChannelEntries = _ecMasterUnit.SdoUploadList(null, slaveId, completeAccessIsSupported,
                    0x1C00, ESdoUploadListType.E8Bit);

                // If 0x1C00 cannot be read, smMapping is left unchanged and no assignment objects
                // are read.
                if (syncManagerChannelEntries == null) return;

                for (var index = 0; index < syncManagerChannelEntries.Count; index++)
                {
                    // Only sync managers whose type value is 3 or 4 are read, the CoE process-data
                    // output and input types. Mailbox sync managers are skipped.
                    if (syncManagerChannelEntries[index] == 0x03 || syncManagerChannelEntries[index] == 0x04)
                    {
                        // For example, value 3 at position 2 leads to reading object 0x1C12, and
                        // each PDO index listed there maps to sync manager 2.
                        var syncManagerId = 0x1C10 + index;

                        var pdos = _ecMasterUnit.SdoUploadList(null, slaveId, completeAccessIsSupported,
                            (ushort) syncManagerId, ESdoUploadListType.E16Bit);

                        if (pdos != null)
                        {
                            foreach (var pdo in pdos)
                            {
                                // When a PDO index appears under several sync managers, the first
                                // one read wins and later ones are ignored.
                                if (!smMapping.ContainsKey(pdo))
                                {
                                    smMapping[pdo] = (uint) (syncManagerId - 0x1C10);
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Reorders pdos in place. Pdos whose Index is a key of smMapping come first, ordered
            /// by that key's position in the dictionary's enumeration. All other Pdos follow in
            /// their original order.
            /// </summary>
            private static void SortPdosBySmMapping(Dictionary<uint, uint> smMapping, List<Pdo> pdos)
            {
                var unsorted = new List<Pdo>();
                // The key is the position of the Pdo's index within smMapping. Two Pdos with the
                // same Index would share a key, and SortedList.Add throws on a duplicate key.
                var sorted = new SortedList<int, Pdo>();

                foreach (var pdo in pdos)
                {
                    int? id = null;

                    // This is a linear search by position. For example, keys enumerated as 0x1A01,
                    // 0x1A00 and pdos 0x1A00, 0x1A02, 0x1A01 give the result 0x1A01, 0x1A00,
                    // 0x1A02.
                    for (var i = 0; i < smMapping.Count; i++)
                    {
                        if (smMapping.ElementAt(i).Key != pdo.Index) continue;

                        id = i;
                        break;
                    }

                    if (id != null)
                    {
                        sorted.Add(id.Value, pdo);
                    }
                    else
                    {
                        unsorted.Add(pdo);
                    }
                }

                // The caller's list object is refilled rather than replaced, so references held
                // elsewhere see the new order.
                pdos.Clear();

                pdos.AddRange(from element in sorted select element.Value);
                pdos.AddRange(unsorted);
            }
        }

        /// <summary>
        /// Holds timing settings for one cyclic task, handed to the master through SetCyclicTasks.
        /// </summary>
        public class CyclicTask
        {
            public uint TaskId { get; set; }
            public uint CycleTime { get; set; }
            public uint WaitFactor { get; set; }
            public uint CurWaitCycle { get; set; }
        }

        /// <summary>
        /// Holds one notification. Code and Data are untyped, so readers must cast them according
        /// to Type and NotificationType.
        /// </summary>
        public class TimerNotification
        {
            // ReSharper disable InconsistentNaming
            public TimerNotificationType NotificationType { get; set; }
            public DN_NotifyType Type { get; set; }
            public object Code { get; set; }
            public object Data { get; set; }
            public string[] ErrMsgs { get; set; }
            // ReSharper restore InconsistentNaming
        }

        public partial class MasterWithLogging : IMaster
        {
            /// <summary>
            /// The level is read from the settings on every call, so a change takes effect on the
            /// next logged call.
            /// </summary>
            private ELogLevel LogLevel => EcDefaultSettings.GuiDebugMessageLevel;

            private EcAppInstance _appInstance;
            /// <summary>
            /// Incremented atomically, so concurrent calls get distinct ids and the entry and exit
            /// lines of one call can be matched.
            /// </summary>
            private int _callId;
            private IMasterNotifier _notifier;
            private IMaster _master;

            /// <summary>
            /// Allocates the call id even when nothing is logged. The message is formatted only at
            /// full level, so arguments cost nothing otherwise.
            /// </summary>
            private int Enter(string msg, params object[] args)
            {
                var id = Interlocked.Increment(ref _callId);

                if (LogLevel == ELogLevel.EFull)
                {
                    Log(id, string.Format(msg, args));
                }
                
                return id;
            }

            /// <summary>
            /// At full level every result is logged, and at error level only failures. At any level
            /// a failure also goes to the notifier, and the passed code is returned unchanged.
            /// </summary>
            private ECError Leave(int id, ECError ecError, string msg, params object[] args)
            {
                if (LogLevel == ELogLevel.EFull)
                {
                    // The error enum is appended by its string form, so "InitMaster() ret="
                    // becomes for example "InitMaster() ret=EC_NOERROR".
                    Log(id, string.Format(msg, args) + ecError);
                }
                else if (LogLevel == ELogLevel.EError)
                {
                    if (ecError != ECError.EC_NOERROR)
                    {
                        Log(id, string.Format(msg, args) + ecError);
                    }
                }

                if (ecError != ECError.EC_NOERROR)
                {
                    // The unformatted message is cut at its first parenthesis. So
                    // "GetSlaveState(pwCurrDevState={0}, ...) ret=" reports the position
                    // "GetSlaveState".
                    var position = msg;

                    // Make the position short
                    if (position.IndexOf('(') != -1)
                    {
                        position = position.Substring(0, position.IndexOf('('));
                    }

                    _notifier.OnErrNotification(ecError, position);
                }

                return ecError;
            }

            /// <summary>
            /// Used for calls that return no ECError. It logs only at full level and never reaches
            /// the notifier.
            /// </summary>
            private void Leave(int id, string msg, string ecError)
            {
                if (LogLevel == ELogLevel.EFull)
                {
                    Log(id, msg + ecError);
                }
            }

            private void Log(int id, string msg)
            {
                // The id is zero-padded to six digits, so call 42 logs as "[GUI 000042] ...".
                _appInstance.Notify(EcCoreCode.EDebug, string.Format("[GUI {0:D6}] {1}", id, msg));
            }

            internal MasterWithLogging(EcAppInstance appInstance, IMasterNotifier notifier, IMaster master)
            {
                _appInstance = appInstance;
                _notifier = notifier;
                _master = master;
            }

            /// <summary>
            /// Disposes the wrapped master and drops all references, so the wrapper must not be
            /// used after this.
            /// </summary>
            public void Dispose()
            {
                _master.Dispose();
                _master = null;
                _appInstance = null;
                _notifier = null;
            }

            public ECError InitMaster(uint dwMasterInstanceId, DN_EC_T_INIT_MASTER_PARMS oInitMaster,
                DN_EC_T_INITRASPARAMS oRasParms, bool bUseAuxClock)
            {
                // The parameter objects are logged only as null or set, never their contents.
                var id = Enter("InitMaster(dwMasterInstanceId={0}, oInitMaster={1}, oRasParms={2}, bUseAuxClock={3}",
                    dwMasterInstanceId,
                    (oInitMaster == null) ? "(null)" : "(set)",
                    (oRasParms == null) ? "(null)" : "(set)",
                    bUseAuxClock);

                var result = _master.InitMaster(dwMasterInstanceId, oInitMaster, oRasParms, bUseAuxClock);
                return Leave(id, result, "InitMaster() ret=");
            }

            public ECError DeinitMaster()
            {
                var id = Enter("DeinitMaster()");
                var result = _master.DeinitMaster();
                return Leave(id, result, "DeinitMaster() ret=");
            }

            public void SetCyclicTasks(CyclicTask[] cyclicTasks)
            {
                // Forwarded without Enter or Leave, so this call leaves no log line and no
                // notifier report.
                _master.SetCyclicTasks(cyclicTasks);
            }

            public ECError GetVersion(out uint pdwVersion)
            {
                var id = Enter("GetVersion()");
                var result = _master.GetVersion(out pdwVersion);
                // Below full level the inner result is replaced with EC_NOERROR before Leave. The
                // caller then gets success and nothing reaches the notifier, and only at full
                // level is the real result returned.
                return Leave(id, LogLevel == ELogLevel.EFull ? result: ECError.EC_NOERROR, "GetVersion() ret=");
            }

            public string GetErrorText(ECError eErrorCode)
            {
                // Passed straight through with no logging.
                return _master.GetErrorText(eErrorCode);
            }

            public ECError IoControl(uint dwCode, byte[] pbyInBuf, uint dwInBufSize, out byte[] pbyOutBuf, uint dwOutBufSize,
                out uint pdwNumOutData)
            {
                // Only the codes and buffer sizes are logged, not the buffer contents.
                var id = Enter("IoControl(dwCode={0}, dwInBufSize={1}, dwOutBufSize={2}", dwCode, dwInBufSize, dwOutBufSize);
                var result = _master.IoControl(dwCode, pbyInBuf, dwInBufSize, out pbyOutBuf, dwOutBufSize, out pdwNumOutData);
                return Leave(id, result, "IoControl() ret=");
            }

            public string ConvertMasterString(byte[] abyData, int dwOffset, int dwLen)
            {
                // Passed straight through with no logging.
                return _master.ConvertMasterString(abyData, dwOffset, dwLen);
            }

            public void EnablePerformanceMeasuring(bool bEnable)
            {
                // Passed straight through with no logging.
                _master.EnablePerformanceMeasuring(bEnable);
            }

            public void JobTask(bool useRemoteMaster)
            {
                // Passed straight through with no logging.
                _master.JobTask(useRemoteMaster);
            }

            public ECError SdoUploadMasterOd(ushort wObIndex, uint dwTimeout, out object pobjMasterOd)
            {
                var id = Enter("SdoUploadMasterOd(wObIndex=0x{0:X4})", wObIndex);
                var result = _master.SdoUploadMasterOd(wObIndex, dwTimeout, out pobjMasterOd);
                return Leave(id, result, "SdoUploadMasterOd() ret=");
            }

            public ECError CoeSdoUpload(uint dwSlaveId, ushort wObIndex, byte byObSubIndex, byte[] pbyData, uint dwDataLen,
                out uint pdwOutDataLen, uint dwTimeout, uint dwFlags)
            {
                // The requested buffer length is logged. The length actually returned through
                // pdwOutDataLen is not.
                var id = Enter("CoeSdoUpload(dwSlaveId={0}, wObIndex=0x{1:X4}, byObSubIndex={2}, dwDataLen={3}, dwFlags=0x{4:X2})", dwSlaveId, wObIndex, byObSubIndex, dwDataLen, dwFlags);
                var result = _master.CoeSdoUpload(dwSlaveId, wObIndex, byObSubIndex, pbyData, dwDataLen, out pdwOutDataLen, dwTimeout, dwFlags);
                return Leave(id, result, "CoeSdoUpload() ret=");
            }

            public ECError CoeSdoDownload(uint dwSlaveId, ushort wObIndex, byte byObSubIndex, byte[] pbyData, uint dwDataLen,
                uint dwTimeout, uint dwFlags)
            {
                var id = Enter("CoeSdoDownload(dwSlaveId={0}, wObIndex=0x{1:X4}, byObSubIndex={2}, dwFlags=0x{3:X2})", dwSlaveId, wObIndex, byObSubIndex, dwFlags);
                var result = _master.CoeSdoDownload(dwSlaveId, wObIndex, byObSubIndex, pbyData, dwDataLen, dwTimeout, dwFlags);
                return Leave(id, result, "CoeSdoDownload() ret=");
            }

            public ECError CoeGetOdList(uint dwSlaveId, DN_EC_T_COE_ODLIST_TYPE eListType, out ushort[] pList, uint dwLen,
                out uint pdwOutLen, uint dwTimeout)
            {
                // The logged name differs from the method name, so searches in the log must use
                // the logged text.
                var id = Enter("CoeGetOdList2(dwSlaveId={0}, eListType={1})", dwSlaveId, eListType);
                var result = _master.CoeGetOdList(dwSlaveId, eListType, out pList, dwLen, out pdwOutLen, dwTimeout);
                return Leave(id, result, "CoeGetODList2() ret=");
            }

            public ECError MbxTferCreate(uint dwBufferSize, out IntPtr pMbxTfer)
            {
                var id = Enter("MbxTferCreate(dwBufferSize={0})", dwBufferSize);
                // The handle produced here is the pMbxTfer passed to the copy, wait, abort, delete
                // and descriptor calls below.
                var result = _master.MbxTferCreate(dwBufferSize, out pMbxTfer);
                return Leave(id, result, "MbxTferCreate() ret=");
            }

            public ECError MbxTferCopy(IntPtr pMbxTfer, byte[] abyData, uint dwDataLen)
            {
                var id = Enter("MbxTferCopy(dwDataLen={0})", dwDataLen);
                var result = _master.MbxTferCopy(pMbxTfer, abyData, dwDataLen);
                return Leave(id, result, "MbxTferCopy() ret=");
            }

            public ECError MbxTferCopy2(IntPtr pMbxTfer, byte[] abyData, uint dwDataLen, out uint pdwOutDataLen)
            {
                var id = Enter("MbxTferCopy2(dwDataLen={0})", dwDataLen);
                var result = _master.MbxTferCopy2(pMbxTfer, abyData, dwDataLen, out pdwOutDataLen);
                return Leave(id, result, "MbxTferCopy2() ret=");
            }

            public ECError MbxTferWait(IntPtr pMbxTfer)
            {
                var id = Enter("MbxTferWait()");
                var result = _master.MbxTferWait(pMbxTfer);
                return Leave(id, result, "MbxTferWait() ret=");
            }

            public ECError MbxTferAbort(IntPtr pMbxTfer)
            {
                var id = Enter("MbxTferAbort()");
                var result = _master.MbxTferAbort(pMbxTfer);
                return Leave(id, result, "MbxTferAbort() ret=");
            }

            public void MbxTferDelete(IntPtr pMbxTfer)
            {
                // The delete call has no result, so the string overload of Leave logs "(none)" and
                // nothing goes to the notifier.
                var id = Enter("MbxTferDelete()");
                _master.MbxTferDelete(pMbxTfer);
                Leave(id, "MbxTferDelete() ret=", "(none)");
            }

            public ECError CoeGetObjectDescReq(IntPtr pMbxTfer, uint dwSlaveId, ushort wIndex, out DN_EC_T_COE_OBDESC oObjDesc,
                uint dwTimeout)
            {
                var id = Enter("CoeGetObjectDescReq(dwSlaveId={0}, wIndex=0x{1:X4})", dwSlaveId, wIndex);
                var result = _master.CoeGetObjectDescReq(pMbxTfer, dwSlaveId, wIndex, out oObjDesc, dwTimeout);

                // When a descriptor comes back, its fields go into the exit line, and the name is
                // logged in quotes.
                if (oObjDesc != null)
                {
                    return Leave(id, result,
                        "CoeGetObjectDescReq(oObjDesc=[wDataType={0}, byObjCode={1}, byObjCategory={2}, byMaxNumSubIndex={3}, pchObName='{4}']) ret=",
                        oObjDesc.wDataType,
                        oObjDesc.byObjCode, oObjDesc.byObjCategory, oObjDesc.byMaxNumSubIndex, oObjDesc.pchObName);
                }
                else
                {
                    return Leave(id, result, "CoeGetObjectDescReq() ret=");
                }
            }

            public ECError CoeGetEntryDescReq(IntPtr pMbxTfer, uint dwSlaveId, ushort wIndex, byte bySubIndex,
                byte byValueInfoType, out DN_EC_T_COE_ENTRYDESC oEntryDesc, uint dwTimeout)
            {
                var id = Enter("CoeGetEntryDescReq(dwSlaveId={0}, wIndex=0x{1:X4} bySubIndex={2} byValueInfoType={3})",
                    dwSlaveId, wIndex, bySubIndex, byValueInfoType);

                var result = _master.CoeGetEntryDescReq(pMbxTfer, dwSlaveId, wIndex, bySubIndex, byValueInfoType,
                    out oEntryDesc, dwTimeout);

                // Same pattern as CoeGetObjectDescReq: the entry description fields are logged
                // only when one is returned.
                if (oEntryDesc != null)
                {
                    return Leave(id, result,
                        "CoeGetEntryDescReq(oEntryDesc=[wDataType={0}, wBitLen={1}, byObAccess={2}, dwUnitType={3}, szObName='{4}']) ret=",
                        oEntryDesc.wDataType, oEntryDesc.wBitLen, oEntryDesc.byObAccess, oEntryDesc.dwUnitType,
                        oEntryDesc.szObName);
                }
                else
                {
                    return Leave(id, result, "CoeGetEntryDescReq() ret=");
                }
            }

            public ECError SoeWrite(uint dwSlaveId, byte byDriveNo, byte[] pbyElementFlags, ushort wIdn, byte[] pbyData, uint dwDataLen,
                uint dwTimeout)
            {
                // Only the slave, drive number and identifier are logged, not the data or element
                // flags.
                var id = Enter("SoeWrite(dwSlaveId={0}, byDriveNo={1} wIdn={2})", dwSlaveId, byDriveNo, wIdn);
                var result = _master.SoeWrite(dwSlaveId, byDriveNo, pbyElementFlags, wIdn, pbyData, dwDataLen, dwTimeout);
                return Leave(id, result, "SoeWrite() ret=");
            }

            public ECError SoeRead(uint dwSlaveId, byte byDriveNo, byte[] pbyElementFlags, ushort wIdn, byte[] pbyData,
                uint dwDataLen, out uint pdwOutDataLen, uint dwTimeout)
            {
                var id = Enter("SoeRead(dwSlaveId={0}, byDriveNo={1} wIdn={2})", dwSlaveId, byDriveNo, wIdn);
                var result = _master.SoeRead(dwSlaveId, byDriveNo, pbyElementFlags, wIdn, pbyData, dwDataLen, out pdwOutDataLen, dwTimeout);
                return Leave(id, result, "SoeRead() ret=");
            }

            public ECError ConfigureMaster(DN_EC_T_CNF_TYPE tConfigType, Stream oConfigData)
            {
                // Only the configuration type is logged, not the stream contents.
                var id = Enter("ConfigureMaster(tConfigType={0})", tConfigType);
                var result = _master.ConfigureMaster(tConfigType, oConfigData);

                return Leave(id, result, "ConfigureMaster() ret=");
            }

            public ECError DcmConfigure(ref DN_EC_T_DCM_CONFIG pDcmConfig, uint dwInSyncTimeout)
            {
                // The mode is read from the ref argument before the call, so the log shows the
                // mode as passed in.
                var id = Enter("DcmConfigure(eMode={0}, dwInSyncTimeout={1})", pDcmConfig.eMode,
                    dwInSyncTimeout);

                var result = _master.DcmConfigure(ref pDcmConfig, dwInSyncTimeout);
                return Leave(id, result, "DcmConfigure() ret=");
            }

            public ECError GetCyclicConfigInfo(out DN_EC_T_CYC_CONFIG_DESC[] oCyclicConfigInfo)
            {
                var id = Enter("GetCyclicConfigInfo()");
                var result = _master.GetCyclicConfigInfo(out oCyclicConfigInfo);
                return Leave(id, result, "GetCyclicConfigInfo() ret=");
            }

            public ECError RegisterClient(out REGISTERRESULTS pRegRes)
            {
                var id = Enter("RegisterClient()");
                var result = _master.RegisterClient(out pRegRes);
                return Leave(id, result, "RegisterClient() ret=");
            }

            public ECError UnregisterClient()
            {
                var id = Enter("UnregisterClient()");
                var result = _master.UnregisterClient();
                return Leave(id, result, "UnregisterClient() ret=");
            }

            public ECError GetSlaveState(uint dwSlaveId, out ushort pwCurrDevState, out ushort pwReqDevState)
            {
                var id = Enter("GetSlaveState(dwSlaveId={0})", dwSlaveId);
                // The out values are formatted into the exit message, so they appear only when
                // that line is logged or reported.
                var result = _master.GetSlaveState(dwSlaveId, out pwCurrDevState, out pwReqDevState);

                return Leave(id, result,
                    "GetSlaveState(pwCurrDevState={0}, pwReqDevState={1}) ret=",
                    pwCurrDevState, pwReqDevState);
            }

            public ECError SetSlaveState(uint dwSlaveId, ushort wNewReqDevState, uint dwTimeout)
            {
                var id = Enter("SetSlaveState(dwSlaveId={0}, wNewReqDevState={1})", dwSlaveId, wNewReqDevState);
                var result = _master.SetSlaveState(dwSlaveId, wNewReqDevState, dwTimeout);
                return Leave(id, result, "SetSlaveState() ret=");
            }

            public DN_EC_T_STATE GetMasterState()
            {
                var id = Enter("GetMasterState()");
                var result = _master.GetMasterState();
                // The master state is not an ECError, so it is logged through the string overload
                // and never reported to the notifier.
                Leave(id, "GetMasterState() ret=", result.ToString());
                return result;
            }

            public ECError SetMasterState(uint dwTimeout, DN_EC_T_STATE eReqState)
            {
                var id = Enter("SetMasterState(eReqState={0})", eReqState);
                var result = _master.SetMasterState(dwTimeout, eReqState);
                return Leave(id, result, "SetMasterState() ret=");
            }

            public ECError EoeInstallEndpoint(bool bCreateTxEvent, string strInterfaceName, string strInterfaceGuid)
            {
                // The interface name and identifier strings are logged as passed in.
                var id = Enter("EoeInstallEndpoint(bCreateTxEvent={0}, strInterfaceName={1}, strInterfaceGuid={2})", bCreateTxEvent, strInterfaceName, strInterfaceGuid);
                var result = _master.EoeInstallEndpoint(bCreateTxEvent, strInterfaceName, strInterfaceGuid);
                return Leave(id, result, "EoeInstallEndpoint() ret=");
            }

            public ECError EoeUninstallEndpoint()
            {
                var id = Enter("EoeUninstallEndpoint()");
                var result = _master.EoeUninstallEndpoint();
                return Leave(id, result, "EoeUninstallEndpoint() ret=");
            }

            public ECError GetProcessData(bool bOutputData, uint dwOffset, byte[] pbyData, uint dwLength, uint dwTimeout)
            {
                // Forwarded with no logging, unlike SetProcessDataBits and the force and release
                // calls below.
                return _master.GetProcessData(bOutputData, dwOffset, pbyData, dwLength, dwTimeout);
            }

            public ECError SetProcessDataBits(bool bOutputData, uint dwBitOffsetPd, byte[] pbyDataSrc,
                uint dwBitLengthSrc, uint dwTimeout)
            {
                var id = Enter("SetProcessDataBits(bOutputData={0}, dwBitOffsetPd={1})", bOutputData, dwBitOffsetPd);
                var result = _master.SetProcessDataBits(bOutputData, dwBitOffsetPd, pbyDataSrc, dwBitLengthSrc, dwTimeout);
                return Leave(id, result, "SetProcessDataBits() ret=");
            }

            public ECError ForceProcessDataBits(uint dwClientId, bool bOutputData, uint dwBitOffsetPd,
                ushort wBitLength,
                byte[] abyData, uint dwTimeout)
            {
                // The client id and bit length are not in the entry line, only the direction and
                // bit offset.
                var id = Enter("ForceProcessDataBits(bOutputData={0}, dwBitOffsetPd={1}", bOutputData, dwBitOffsetPd);
                var result = _master.ForceProcessDataBits(dwClientId, bOutputData, dwBitOffsetPd, wBitLength, abyData, dwTimeout);
                return Leave(id, result, "ForceProcessDataBits() ret=");
            }

            public ECError ReleaseProcessDataBits(uint dwClientId, bool bOutputData, uint dwBitOffsetPd,
                ushort wBitLength, uint dwTimeout)
            {
                var id = Enter("ReleaseProcessDataBits(bOutputData={0}, dwBitOffsetPd={1}", bOutputData, dwBitOffsetPd);
                var result = _master.ReleaseProcessDataBits(dwClientId, bOutputData, dwBitOffsetPd, wBitLength, dwTimeout);
                return Leave(id, result, "ReleaseProcessDataBits() ret=");
            }

            public ECError ReleaseAllProcessDataBits(uint dwClientId, uint dwTimeout)
            {
                // The client id and timeout are both logged here.
                var id = Enter("ReleaseAllProcessDataBits(dwClientId={0}, dwTimeout={1}", dwClientId, dwTimeout);
                var result = _master.ReleaseAllProcessDataBits(dwClientId, dwTimeout);
                return Leave(id, result, "ReleaseAllProcessDataBits() ret=");
            }

            public ECError TferSingleRawCmd(uint dwSlaveId, byte byCmd, uint dwMemoryAddress, byte[] pvData, ushort wLen,
                uint dwTimeout)
            {
                // The command byte and memory address are logged as decimal values.
                var id = Enter("TferSingleRawCmd(dwSlaveId={0}, byCmd={1}, dwMemoryAddress={2})", dwSlaveId, byCmd,
                    dwMemoryAddress);

                var result = _master.TferSingleRawCmd(dwSlaveId, byCmd, dwMemoryAddress, pvData, wLen, dwTimeout);
                return Leave(id, result, "TferSingleRawCmd() ret=");
            }

            public ECError ForceSlvStatCollection()
            {
                var id = Enter("ForceSlvStatCollection()");
                var result = _master.ForceSlvStatCollection();
                return Leave(id, result, "ForceSlvStatCollection() ret=");
            }

            public ECError GetSlvStatistics(uint dwSlaveId, out DN_EC_T_SLVSTATISTICS_DESC oStatistics)
            {
                // The slave id is not included in the entry line for this call.
                var id = Enter("GetSlvStatistics()");
                var result = _master.GetSlvStatistics(dwSlaveId, out oStatistics);
                return Leave(id, result, "GetSlvStatistics() ret=");
            }

            public ECError ReadSlaveRegister(bool bFixedAddress, ushort wSlaveAddress, ushort wRegisterOffset,
                byte[] pvData,
                ushort wLen, uint dwTimeout)
            {
                var id = Enter("ReadSlaveRegister(bFixedAddress={0}, wSlaveAddress={1}, wRegisterOffset={2})",
                    bFixedAddress, wSlaveAddress, wRegisterOffset);

                var result = _master.ReadSlaveRegister(bFixedAddress, wSlaveAddress, wRegisterOffset, pvData, wLen, dwTimeout);
                return Leave(id, result, "ReadSlaveRegister() ret=");
            }

            public ECError ReadSlaveIdentification(bool bFixedAddress, ushort wSlaveAddress, ushort wAdo,
                ref ushort pwValue, uint dwTimeout)
            {
                // pwValue is logged as passed in before the call. The value written back through
                // ref is not logged.
                var id = Enter("ReadSlaveIdentification(bFixedAddress={0}, wSlaveAddress={1}, wAdo={2}, pwValue={3}, dwTimeout={4})",
                    bFixedAddress, wSlaveAddress, wAdo, pwValue, dwTimeout);

                var result = _master.ReadSlaveIdentification(bFixedAddress, wSlaveAddress, wAdo, ref pwValue, dwTimeout);
                return Leave(id, result, "ReadSlaveIdentification() ret=");
            }

            public ECError WriteSlaveRegister(bool bFixedAddress, ushort wSlaveAddress, ushort wRegisterOffset,
                byte[] pvData,
                ushort wLen, uint dwTimeout)
            {
                var id = Enter("WriteSlaveRegister(bFixedAddress={0}, wSlaveAddress={1}, wRegisterOffset={2})",
                    bFixedAddress, wSlaveAddress, wRegisterOffset);

                var result = _master.WriteSlaveRegister(bFixedAddress, wSlaveAddress, wRegisterOffset, pvData, wLen, dwTimeout);
                return Leave(id, result, "WriteSlaveRegister() ret=");
            }

            public ECError ReadSlaveEeprom(bool bFixedAddressing, ushort wSlaveAddress, ushort wEepromStartOffset,
                byte[] pwReadData, uint dwReadLen, out uint pdwNumOutData, uint dwTimeout)
            {
                // The read length and the returned count are not logged, only the addressing mode,
                // address and start offset.
                var id = Enter("ReadSlaveEeprom(bFixedAddressing={0}, wSlaveAddress={1}, wEepromStartOffset={2})",
                    bFixedAddressing, wSlaveAddress, wEepromStartOffset);

                var result = _master.ReadSlaveEeprom(bFixedAddressing, wSlaveAddress, wEepromStartOffset,
                    pwReadData, dwReadLen, out pdwNumOutData, dwTimeout);

                return Leave(id, result, "ReadSlaveEeprom() ret=");
            }

            public ECError WriteSlaveEeprom(bool bFixedAddressing, ushort wSlaveAddress, ushort wEepromStartOffset,
                byte[] pwWriteData, uint dwWriteLen, uint dwTimeout)
            {
                // The written data and its length are not logged, only where the write starts.
                var id = Enter("WriteSlaveEeprom(bFixedAddressing={0}, wSlaveAddress={1}, wEepromStartOffset={2})",
                    bFixedAddressing, wSlaveAddress, wEepromStartOffset);

                var result = _master.WriteSlaveEeprom(bFixedAddressing, wSlaveAddress, wEepromStartOffset,
                    pwWriteData, dwWriteLen, dwTimeout);

                return Leave(id, result, "WriteSlaveEeprom() ret=");
            }
        }
    }
}
