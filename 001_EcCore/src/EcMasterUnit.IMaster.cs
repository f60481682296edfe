using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;

namespace EcCore
{
	#region Class EcMasterUnit

    /// <summary>
    /// Management for EcMaster dll
    /// </summary>
	public partial class EcMasterUnit : IDisposable, IMasterNotifier
	{
        #region Types

        /// <summary>
        /// When used for SDO uploading with unnown size, these constants set the size for the variable which contains the SDO object list.
        /// </summary>
        public enum ESdoUploadListType
        {
            /// <summary>
            /// Odlist is a byte list
            /// </summary>
        	E8Bit,
            /// <summary>
            /// Odlist is a word list
            /// </summary>
            E16Bit,
            /// <summary>
            /// Odlist is a dword list
            /// </summary>
            E32Bit
        };

        /// <summary>
        /// Timer notification type
        /// </summary>
        public enum TimerNotificationType
        {
            /// <summary>
            /// Timing notification
            /// </summary>
            ENotification,
            /// <summary>
            /// Ras timing notification.
            /// </summary>
            ERasNotification
        }
        #endregion Types

        #region Class Master

        public partial class Master : EcMasterUnit.IMaster, IDisposable
        {
            // EcMasterDotNet PCORE Interface: Cyclic commands
            /// <summary>
            /// Send a single EtherCAT raw telegram
            /// </summary>
            public EcMasterDotNet.ECError TferSingleRawCmd(uint dwSlaveId, byte byCmd, uint dwMemoryAddress, byte[] pvData, ushort wLen, uint dwTimeout)
            {
                // The Master methods forward every argument unchanged and return the library's
                // ECError as is. Nothing here validates, retries or translates errors, so callers
                // must check the result themselves.
                return EcMasterDotNet.TferSingleRawCmd(dwSlaveId, byCmd, dwMemoryAddress, pvData, wLen, dwTimeout);
            }
            /// <summary>
            /// Force collection of slave statistics
            /// </summary>
            public EcMasterDotNet.ECError ForceSlvStatCollection()
            {
                // Takes no arguments and returns the library's status directly.
                return EcMasterDotNet.ForceSlvStatCollection();
            }
            /// <summary>
            /// Retrieve slave statistics for independent polling
            /// </summary>
            public EcMasterDotNet.ECError GetSlvStatistics(uint dwSlaveId, out EcMasterDotNet.DN_EC_T_SLVSTATISTICS_DESC oStatistics)
            {
                // oStatistics is an out value supplied by the library. ForceSlvStatCollection
                // takes no slave ID, so it is not limited to one slave.
                return EcMasterDotNet.GetSlvStatistics(dwSlaveId, out oStatistics);
            }

            // EcMasterDotNet PCORE Interface: Communication commands
            /// <summary>
            /// Read a local register of an EtherCAT slave.
            /// </summary>
            /// <returns></returns>
            public EcMasterDotNet.ECError ReadSlaveRegister(bool bFixedAddress, ushort wSlaveAddress, ushort wRegisterOffset, byte[] pvData, ushort wLen, uint dwTimeout)
            {
                // pvData and wLen are handed over as given. If wLen is larger than the buffer,
                // nothing in this layer catches it.
                return EcMasterDotNet.ReadSlaveRegister(bFixedAddress, wSlaveAddress, wRegisterOffset, pvData, wLen, dwTimeout);
            }
            /// <summary>
            /// Read DL Information of a slave
            /// </summary>
            /// <returns></returns>
            public EcMasterDotNet.ECError ReadSlaveIdentification(bool bFixedAddress, ushort wSlaveAddress, ushort wAdo, ref ushort pwValue, uint dwTimeout)
            {
                // pwValue is passed by ref, so the library writes the result directly into the
                // caller's variable.
                return EcMasterDotNet.ReadSlaveIdentification(bFixedAddress, wSlaveAddress, wAdo, ref pwValue, dwTimeout);
            }
            /// <summary>
            /// Write a local register of an EtherCAT slave
            /// </summary>
            /// <returns></returns>
            public EcMasterDotNet.ECError WriteSlaveRegister(bool bFixedAddress, ushort wSlaveAddress, ushort wRegisterOffset, byte[] pvData, ushort wLen, uint dwTimeout)
            {
                // Register writes go straight to the library with no range check on
                // wRegisterOffset or wLen.
                return EcMasterDotNet.WriteSlaveRegister(bFixedAddress, wSlaveAddress, wRegisterOffset, pvData, wLen, dwTimeout);
            }
            /// <summary>
            /// Read a word (16 Bit) from the EEPROM of a slave.
            /// </summary>
            /// <returns></returns>
            public EcMasterDotNet.ECError ReadSlaveEeprom(bool bFixedAddressing, ushort wSlaveAddress, ushort wEepromStartOffset, byte[] pwReadData, uint dwReadLen, out uint pdwNumOutData, uint dwTimeout)
            {
                // The library entry point is spelled ReadSlaveEEPRom; only the casing of this
                // wrapper's name differs. dwReadLen and pdwNumOutData are passed through
                // untouched, so any unit conversion is the library's business.
                return EcMasterDotNet.ReadSlaveEEPRom(bFixedAddressing, wSlaveAddress, wEepromStartOffset, pwReadData, dwReadLen, out pdwNumOutData, dwTimeout);
            }
            /// <summary>
            /// Write a word (16 Bit) to the EEPROM of a slave.
            /// </summary>
            /// <returns></returns>
            public EcMasterDotNet.ECError WriteSlaveEeprom(bool bFixedAddressing, ushort wSlaveAddress, ushort wEepromStartOffset, byte[] pwWriteData, uint dwWriteLen, uint dwTimeout)
            {
                // Forwards to WriteSlaveEEPRom with dwWriteLen exactly as given. The data buffer
                // is not checked against the length here.
                return EcMasterDotNet.WriteSlaveEEPRom(bFixedAddressing, wSlaveAddress, wEepromStartOffset, pwWriteData, dwWriteLen, dwTimeout);
            }
            /// <summary>
            /// Upload a given file from an EtherCAT FoE slave using FoE protocol
            /// </summary>
            /// <returns></returns>
            public EcMasterDotNet.ECError FoeFileUpload(uint dwSlaveId, string achFileName, uint dwFileNameLen, byte[] pbyData, uint dwDataLen, out uint pdwOutDataLen, uint dwPassWd, uint dwTimeout)
            {
                // pdwOutDataLen comes back as an out value from the library. Use it, not
                // dwDataLen, to decide how much of pbyData holds file contents.
                return EcMasterDotNet.FoeFileUpload(dwSlaveId, achFileName, dwFileNameLen, pbyData, dwDataLen, out pdwOutDataLen, dwPassWd, dwTimeout);
            }
            /// <summary>
            /// Upload a given file from an EtherCAT FoE slave in a non-blocking manner
            /// </summary>
            /// <returns></returns>
            public EcMasterDotNet.ECError FoeUploadReq(IntPtr pMbxTfer, uint dwSlaveId, string achFileName, uint dwFileNameLen, uint dwPassword, uint dwTimeout)
            {
                // pMbxTfer is used as given. The transfer object comes from MbxTferCreate, and
                // completion is awaited through MbxTferWait on the IMaster interface.
                return EcMasterDotNet.FoeUploadReq(pMbxTfer, dwSlaveId, achFileName, dwFileNameLen, dwPassword, dwTimeout);
            }
            /// <summary>
            /// Download a given file to an EtherCAT FoE slave using FoE protocol
            /// </summary>
            /// <returns></returns>
            public EcMasterDotNet.ECError FoeFileDownload(uint dwSlaveId, string achFileName, uint dwFileNameLen, byte[] pbyData, uint dwDataLen, uint dwPassWd, uint dwTimeout)
            {
                // The file data and password are forwarded unchanged; dwFileNameLen is not derived
                // from achFileName here.
                return EcMasterDotNet.FoeFileDownload(dwSlaveId, achFileName, dwFileNameLen, pbyData, dwDataLen, dwPassWd, dwTimeout);
            }
            /// <summary>
            /// Download a given file to an EtherCAT FoE slave in a non-blocking manner
            /// </summary>
            /// <returns></returns>
            public EcMasterDotNet.ECError FoeDownloadReq(IntPtr pMbxTfer, uint dwSlaveId, string achFileName, uint dwFileNameLen, uint dwPassword, uint dwTimeout)
            {
                // Same non-blocking pattern as FoeUploadReq: the caller owns pMbxTfer and must
                // wait for it or abort it before deleting it.
                return EcMasterDotNet.FoeDownloadReq(pMbxTfer, dwSlaveId, achFileName, dwFileNameLen, dwPassword, dwTimeout);
            }

            // EcMasterDotNet PCORE Interface: Bus Configuration and Topology commands
            /// <summary>
            /// Select EEPROM area
            /// </summary>
            /// <returns></returns>
            public EcMasterDotNet.ECError SetBusCnfReadProp(EcMasterDotNet.DN_EC_T_eEEPENTRY eEepromEntry, uint dwTimeout)
            {
                // The selected EEPROM entry is passed through to the library unchanged.
                return EcMasterDotNet.SetBusCnfReadProp(eEepromEntry, dwTimeout);
            }
            /// <summary>
            /// Scan Bus to find out the topology and slaves.
            /// </summary>
            public EcMasterDotNet.ECError ScanBus(uint dwTimeout)
            {
                // ScanBus and RescueScan both forward dwTimeout unchanged. Any blocking happens
                // inside the library call.
                return EcMasterDotNet.ScanBus(dwTimeout);
            }
            /// <summary>
            /// Forwards a rescue scan to the library with the given timeout.
            /// </summary>
            public EcMasterDotNet.ECError RescueScan(uint dwTimeout)
            {
                return EcMasterDotNet.RescueScan(dwTimeout);
            }
            /// <summary>
            /// Return scan bus status.
            /// </summary>
            public EcMasterDotNet.ECError GetScanBusStatus(out EcMasterDotNet.SB_STATUS_NTFY_DESC oSbStatus)
            {
                // oSbStatus is filled by the library as an out value.
                return EcMasterDotNet.GetScanBusStatus(out oSbStatus);
            }
             /// <summary>
            /// Get SlaveId from station address
            /// </summary>
            public uint GetSlaveId(ushort wStationAddress)
            {
                // This returns a plain uint rather than an ECError. A failed lookup can therefore
                // only show up in the value itself, as the library defines it.
                return EcMasterDotNet.GetSlaveId(wStationAddress);
            }
            /// <summary>
            /// Retrieve master slave info for an specified slave.
            /// </summary>
            public EcMasterDotNet.ECError GetSlaveFixedAddr(uint dwSlaveId, out ushort pwFixedAddr)
            {
                // pwFixedAddr is filled by the library as an out value; inspect the returned
                // ECError before using it.
                return EcMasterDotNet.GetSlaveFixedAddr(dwSlaveId, out pwFixedAddr);
            }
            /// <summary>
            /// Retrieve master slave info for an specified slave.
            /// </summary>
            public EcMasterDotNet.ECError GetSlaveInfo(bool bFixedAddress, ushort wSlaveAddress, out EcMasterDotNet.DN_EC_T_GET_SLAVE_INFO pGetSlaveInfo)
            {
                // The bFixedAddress flag selects how wSlaveAddress is interpreted, and both are
                // forwarded as given.
                return EcMasterDotNet.GetSlaveInfo(bFixedAddress, wSlaveAddress, out pGetSlaveInfo);
            }
            /// <summary>
            /// Returns the slave topology info from the scanned bus.
            /// </summary>
            public EcMasterDotNet.ECError GetCfgSlaveInfo(bool bStationAddress, ushort wSlaveAddress, out EcMasterDotNet.DN_EC_T_CFG_SLAVE_INFO pSlaveInfo)
            {
                // Despite the parameter name bStationAddress, this is forwarded into the same
                // position as bFixedAddress in the other slave-info calls.
                return EcMasterDotNet.GetCfgSlaveInfo(bStationAddress, wSlaveAddress, out pSlaveInfo);
            }
            /// <summary>
            /// Returns the slave topology info from the scanned bus.
            /// </summary>
            public EcMasterDotNet.ECError GetBusSlaveInfo(bool bStationAddress, ushort wSlaveAddress, out EcMasterDotNet.DN_EC_T_BUS_SLAVE_INFO pSlaveInfo)
            {
                // Forwards with the same addressing flag position as GetCfgSlaveInfo.
                return EcMasterDotNet.GetBusSlaveInfo(bStationAddress, wSlaveAddress, out pSlaveInfo);
            }
            /// <summary>
            /// Return the number of slaves after scanning the bus.
            /// </summary>
            /// <returns>Number of connected slaves</returns>
            public uint GetNumConnectedSlaves()
            {
                // The count reflects whatever the library holds from the last bus scan.
                return EcMasterDotNet.GetNumConnectedSlaves();
            }
            /// <summary>
            /// Return number of input process variable of an specified slave.
            /// </summary>
            public EcMasterDotNet.ECError GetSlaveInpVarInfoNumOf(bool bFixedAddress, ushort wSlaveAddress, out ushort pwSlaveInpVarInfoNumOf)
            {
                // The resulting count is meant as input for wNumOfVarsToRead in GetSlaveInpVarInfo
                // and GetSlaveInpVarInfoEx.
                return EcMasterDotNet.GetSlaveInpVarInfoNumOf(bFixedAddress, wSlaveAddress, out pwSlaveInpVarInfoNumOf);
            }
            /// <summary>
            /// Return number of output process variable of an specified slave.
            /// </summary>
            public EcMasterDotNet.ECError GetSlaveOutpVarInfoNumOf(bool bFixedAddress, ushort wSlaveAddress, out ushort pwSlaveOutpVarInfoNumOf)
            {
                // The resulting count is meant as input for wNumOfVarsToRead in
                // GetSlaveOutpVarInfo and GetSlaveOutpVarInfoEx.
                return EcMasterDotNet.GetSlaveOutpVarInfoNumOf(bFixedAddress, wSlaveAddress, out pwSlaveOutpVarInfoNumOf);
            }
            /// <summary>
            /// Retrieve an array of input process variable of an specified slave.
            /// </summary>
            public EcMasterDotNet.ECError GetSlaveInpVarInfoEx(bool bFixedAddress, ushort wSlaveAddress, ushort wNumOfVarsToRead, out EcMasterDotNet.DN_EC_T_PROCESS_VAR_INFO_EX[] pSlaveProcVarInfoEntries, out ushort pwReadEntries)
            {
                // A natural value for wNumOfVarsToRead is the count from GetSlaveInpVarInfoNumOf.
                // pwReadEntries tells how many entries the library actually returned.
                return EcMasterDotNet.GetSlaveInpVarInfoEx(bFixedAddress, wSlaveAddress, wNumOfVarsToRead, out pSlaveProcVarInfoEntries, out pwReadEntries);
            }
            /// <summary>
            /// Retrieve an array of output process variable of an specified slave.
            /// </summary>
            public EcMasterDotNet.ECError GetSlaveOutpVarInfoEx(bool bFixedAddress, ushort wSlaveAddress, ushort wNumOfVarsToRead, out EcMasterDotNet.DN_EC_T_PROCESS_VAR_INFO_EX[] pSlaveProcVarInfoEntries, out ushort pwReadEntries)
            {
                // Sized the same way, using GetSlaveOutpVarInfoNumOf for the count.
                return EcMasterDotNet.GetSlaveOutpVarInfoEx(bFixedAddress, wSlaveAddress, wNumOfVarsToRead, out pSlaveProcVarInfoEntries, out pwReadEntries);
            }
            /// <summary>
            /// Retrieve an array of input process variable of an specified slave.
            /// </summary>
            public EcMasterDotNet.ECError GetSlaveInpVarInfo(bool bFixedAddress, ushort wSlaveAddress, ushort wNumOfVarsToRead, out EcMasterDotNet.DN_EC_T_PROCESS_VAR_INFO[] pSlaveProcVarInfoEntries, out ushort pwReadEntries)
            {
                // Non-Ex variant of GetSlaveInpVarInfoEx; it returns the DN_EC_T_PROCESS_VAR_INFO
                // entry type instead.
                return EcMasterDotNet.GetSlaveInpVarInfo(bFixedAddress, wSlaveAddress, wNumOfVarsToRead, out pSlaveProcVarInfoEntries, out pwReadEntries);
            }
            /// <summary>
            /// Retrieve an array of output process variable of an specified slave.
            /// </summary>
            public EcMasterDotNet.ECError GetSlaveOutpVarInfo(bool bFixedAddress, ushort wSlaveAddress, ushort wNumOfVarsToRead, out EcMasterDotNet.DN_EC_T_PROCESS_VAR_INFO[] pSlaveProcVarInfoEntries, out ushort pwReadEntries)
            {
                // Non-Ex variant of GetSlaveOutpVarInfoEx; it returns the DN_EC_T_PROCESS_VAR_INFO
                // entry type instead.
                return EcMasterDotNet.GetSlaveOutpVarInfo(bFixedAddress, wSlaveAddress, wNumOfVarsToRead, out pSlaveProcVarInfoEntries, out pwReadEntries);
            }

            // EcMasterDotNet PCORE Interface: ADS over EtherCAT commands
            /// <summary>
            /// Return number of AoE-net ID of an specified slave.
            /// </summary>
            public EcMasterDotNet.ECError AoeGetSlaveNetId(uint dwSlaveId, out EcMasterDotNet.DN_EC_T_AOE_NETID poAoeNetId)
            {
                // poAoeNetId is filled by the library. It can then serve as the target net ID in
                // AoeRead, AoeWrite and AoeReadWrite.
                return EcMasterDotNet.AoeGetSlaveNetId(dwSlaveId, out poAoeNetId);
            }
            /// <summary>
            /// Send an ADS read request
            /// </summary>
            /// <returns></returns>
            public EcMasterDotNet.ECError AoeRead(uint dwSlaveId, ref EcMasterDotNet.DN_EC_T_AOE_NETID poTargetNetId, ushort wTargetPort, uint dwIndexGroup, uint dwIndexOffset, uint dwDataLength, byte[] pbyData, out uint pdwDataOutLen, out uint pdwErrorCode, out uint pdwCmdResult, uint dwTimeout)
            {
                // The caller's net ID goes straight through by ref, so the library can change the
                // caller's variable. Besides the returned ECError, check pdwErrorCode and
                // pdwCmdResult; they are separate outputs and are not folded into the return
                // value.
                return EcMasterDotNet.AoeRead(dwSlaveId, ref poTargetNetId, wTargetPort, dwIndexGroup, dwIndexOffset, dwDataLength, pbyData, out pdwDataOutLen, out pdwErrorCode, out pdwCmdResult, dwTimeout);
            }
            /// <summary>
            /// Send an ADS write request
            /// </summary>
            /// <returns></returns>
            public EcMasterDotNet.ECError AoeWrite(uint dwSlaveId, EcMasterDotNet.DN_EC_T_AOE_NETID poTargetNetId, ushort wTargetPort, uint dwIndexGroup, uint dwIndexOffset, uint dwDataLength, byte[] pbyData, out uint pdwErrorCode, out uint pdwCmdResult, uint dwTimeout)
            {
                // The net ID is taken by value but the library wants a ref. Here the ref points at
                // this method's own parameter, so any reassignment the library makes to it never
                // reaches the caller. AoeRead differs: it passes the caller's variable by ref, so
                // there the caller sees the change.
                return EcMasterDotNet.AoeWrite(dwSlaveId, ref poTargetNetId, wTargetPort, dwIndexGroup, dwIndexOffset, dwDataLength, pbyData, out pdwErrorCode, out pdwCmdResult, dwTimeout);
            }
            /// <summary>
            /// Send an ADS read write request
            /// </summary>
            /// <returns></returns>
            public EcMasterDotNet.ECError AoeReadWrite(uint dwSlaveId, EcMasterDotNet.DN_EC_T_AOE_NETID poTargetNetId, ushort wTargetPort, uint dwIndexGroup, uint dwIndexOffset, uint dwReadDataLen, uint dwWriteDataLen, byte[] pbyData, out uint pdwDataOutLen, out uint pdwErrorCode, out uint pdwCmdResult, uint dwTimeout)
            {
                // As in AoeWrite, the net ID is passed by ref to this method's own parameter. Any
                // reassignment by the library stays local. Keep it that way unless the interface
                // signature changes to ref as well.
                return EcMasterDotNet.AoeReadWrite(dwSlaveId, ref poTargetNetId, wTargetPort, dwIndexGroup, dwIndexOffset, dwReadDataLen, dwWriteDataLen, pbyData, out pdwDataOutLen, out pdwErrorCode, out pdwCmdResult, dwTimeout);
            }

            /// <summary>
            /// Read source MAC address of master interface
            /// </summary>
            public EcMasterDotNet.ECError GetSrcMacAddress(out EcMasterDotNet.DN_ETHERNET_ADDRESS pMacSrc)
            {
                // pMacSrc is filled by the library as an out value.
                return EcMasterDotNet.GetSrcMacAddress(out pMacSrc);
            }

        }
        #endregion Class Master

        #region Interfaces

        /// <summary>
        /// Interface definition for the EtherCAT master.
        /// </summary>
        public interface IMaster
        {
            /// <summary>
            /// Start master stack
            /// </summary>
            EcMasterDotNet.ECError InitMaster(uint dwMasterInstanceId, EcMasterDotNet.DN_EC_T_INIT_MASTER_PARMS oInitMaster, EcMasterDotNet.DN_EC_T_INITRASPARAMS oRasParms, bool bUseAuxClock = false);
            /// <summary>
            /// Free all resoruces and dispose the instance.
            /// </summary>
            void Dispose();
            /// <summary>
            /// Stop master stack
            /// </summary>
            /// <returns>Status of stopping the EC-Master-Stack.</returns>
            EcMasterDotNet.ECError DeinitMaster();

            /// <summary>
            /// Takes the full set of cyclic tasks as one array.
            /// </summary>
            void SetCyclicTasks(EcMasterUnit.CyclicTask[] cyclicTasks);

            // EcMasterDotNet PCORE Interface: Management
            /// <summary>
            /// Read master stack version number
            /// </summary>
            EcMasterDotNet.ECError GetVersion(out uint pdwVersion);
            /// <summary>
            /// Retrieve a unicode test from an error code.
            /// </summary>
            string GetErrorText(EcMasterDotNet.ECError eErrorCode);
            /// <summary>
            /// Basic control instruction, used to get information out of the EC-Master-Stack
            /// </summary>
            EcMasterDotNet.ECError IoControl(uint dwCode, byte[] pbyInBuf, uint dwInBufSize, out byte[] pbyOutBuf, uint dwOutBufSize, out uint pdwNumOutData);
            /// <summary>
            /// Convert a byte array into unicode error message
            /// </summary>
            string ConvertMasterString(byte[] abyData, int dwOffset, int dwLen);
            /// <summary>
            /// Performance Measurement
            /// </summary>
            void EnablePerformanceMeasuring(bool bEnable);
            /// <summary>
            /// Executes jobs that are normally perfomed in the jobtask thread.
            /// </summary>
            void JobTask(bool useRemoteMaster);
            /// <summary>
            /// Read object description from internal OD.
            /// </summary>
            EcMasterDotNet.ECError SdoUploadMasterOd(ushort wObIndex, uint dwTimeout, out Object pobjMasterOd);

            /// <summary>
            /// Upload data from an EtherCAT CoE slave using SDO up protocol
            /// </summary>
            EcMasterDotNet.ECError CoeSdoUpload(uint dwSlaveId, ushort wObIndex, byte byObSubIndex, byte[] pbyData, uint dwDataLen, out uint pdwOutDataLen, uint dwTimeout, uint dwFlags);
            /// <summary>
            /// Download data to an EtherCAT CoE slave using SDO down protocol
            /// </summary>
            EcMasterDotNet.ECError CoeSdoDownload(uint dwSlaveId, ushort wObIndex, byte byObSubIndex, byte[] pbyData, uint dwDataLen, uint dwTimeout, uint dwFlags);
            /// <summary>
            /// Retrieve different CoE Object List from any slave device.
            /// </summary>
            EcMasterDotNet.ECError CoeGetOdList(uint dwSlaveId, EcMasterDotNet.DN_EC_T_COE_ODLIST_TYPE eListType, out ushort[] pList, uint dwLen, out uint pdwOutLen, uint dwTimeout);
             /// <summary>
            /// Allocate support memory used for multiple calls of e.g. CoeSdoUploadReq
            /// </summary>
            EcMasterDotNet.ECError MbxTferCreate(uint dwBufferSize, out IntPtr pMbxTfer);
            /// <summary>
            /// Copy constant data into the already existing transfer buffer
            /// </summary>
            EcMasterDotNet.ECError MbxTferCopy(IntPtr pMbxTfer, byte[] abyData, uint dwDataLen);
            /// <summary>
            /// Retrieve the length, which has been copied into the input data
            /// </summary>
            EcMasterDotNet.ECError MbxTferCopy2(IntPtr pMbxTfer, byte[] abyData, uint dwDataLen, out uint pdwOutDataLen);
            /// <summary>
            /// Wait until the running job led by a non-blocking call has been completed
            /// </summary>
            EcMasterDotNet.ECError MbxTferWait(IntPtr pMbxTfer);
            /// <summary>
            /// Cancel the already running job
            /// </summary>
            EcMasterDotNet.ECError MbxTferAbort(IntPtr pMbxTfer);
            /// <summary>
            /// Release all allocated buffer (but do not call MbxTferAbort() before!)
            /// </summary>
            void MbxTferDelete(IntPtr pMbxTfer);
            /// <summary>
            /// Get object description via CoE
            /// </summary>
            EcMasterDotNet.ECError CoeGetObjectDescReq(IntPtr pMbxTfer, uint dwSlaveId, ushort wIndex, out EcMasterDotNet.DN_EC_T_COE_OBDESC oObjDesc, uint dwTimeout);
            /// <summary>
            /// Gets the object entry description including access rights and data type
            /// </summary>
            EcMasterDotNet.ECError CoeGetEntryDescReq(IntPtr pMbxTfer, uint dwSlaveId, ushort wIndex, byte bySubIndex, byte byValueInfoType, out EcMasterDotNet.DN_EC_T_COE_ENTRYDESC oEntryDesc, uint dwTimeout);

            /// <summary>
            /// Write SoE data request
            /// </summary>
            EcMasterDotNet.ECError SoeWrite(uint dwSlaveId, byte byDriveNo, byte[] pbyElementFlags, ushort wIdn, byte[] pbyData, uint dwDataLen, uint dwTimeout);
            /// <summary>
            /// Read SoE data request
            /// </summary>
            EcMasterDotNet.ECError SoeRead(uint dwSlaveId, byte byDriveNo, byte[] pbyElementFlags, ushort wIdn, byte[] pbyData, uint dwDataLen, out uint pdwOutDataLen, uint dwTimeout);

            /// <summary>
			/// Pass ENI file to EC-Master-Stack
			/// </summary>
			/// <param name="tConfigType">Configuration type, currently 0</param>
			/// <param name="oConfigData">Stream with XML data</param>
			EcMasterDotNet.ECError ConfigureMaster(EcMasterDotNet.DN_EC_T_CNF_TYPE tConfigType, System.IO.Stream oConfigData);
         
            /// <summary>
            /// Configure Distributed Clocks
            /// </summary>
            EcMasterDotNet.ECError DcmConfigure(ref EcMasterDotNet.DN_EC_T_DCM_CONFIG pDcmConfig, uint dwInSyncTimeout);

            /// <summary>
            /// Get Cyclic Configuration from Master
            /// </summary>
            /// <param name="oCyclicConfigInfo">Information about cyclic configuration.</param>
            /// <returns>status</returns>
            EcMasterDotNet.ECError GetCyclicConfigInfo(out EcMasterDotNet.DN_EC_T_CYC_CONFIG_DESC[] oCyclicConfigInfo);

            /// <summary>
			/// Registers the PC client with a Master instance.
			/// </summary>
			/// <returns></returns>
			EcMasterDotNet.ECError RegisterClient(out EcMasterDotNet.REGISTERRESULTS pRegRes);

			/// <summary>
			/// Unregister from EC-Master with hClient
			/// </summary>
			EcMasterDotNet.ECError UnregisterClient();

			/// <summary>
			/// Retrieve device state of a given device. Only available in master mode
			/// </summary>
			EcMasterDotNet.ECError GetSlaveState(uint dwSlaveId, out ushort pwCurrDevState, out ushort pwReqDevState);

			/// <summary>
			/// Request states of device. Only available in master mode
			/// </summary>
			EcMasterDotNet.ECError SetSlaveState(uint dwSlaveId, ushort wNewReqDevState, uint dwTimeout);

			/// <summary>
			/// Retrieve the current state of the master
			/// </summary>
			EcMasterDotNet.DN_EC_T_STATE GetMasterState();

			/// <summary>
			/// Requests a new state machine state of the master stack
			/// </summary>
			EcMasterDotNet.ECError SetMasterState(uint dwTimeout, EcMasterDotNet.DN_EC_T_STATE eReqState);

			/// <summary>
			/// Create Ethernet network adapter (process data will not be transferred, but mailbox via EoE)
			/// </summary>
			EcMasterDotNet.ECError EoeInstallEndpoint(bool bCreateTxEvent, string strInterfaceName, string strInterfaceGuid);
			/// <summary>
			/// Uninstall the EoE endpoint
			/// </summary>
			EcMasterDotNet.ECError EoeUninstallEndpoint();
			/// <summary>
			/// Copy EtherCAT process data to application buffer
			/// </summary>
			EcMasterDotNet.ECError GetProcessData(bool bOutputData, uint dwOffset, byte[] pbyData, uint dwLength, uint dwTimeout);
			/// <summary>
			/// Locally change output process image
			/// </summary>
			EcMasterDotNet.ECError SetProcessDataBits(bool bOutputData, uint dwBitOffsetPd, byte[] pbyDataSrc, uint dwBitLengthSrc, uint dwTimeout);

			/// <summary>
			/// Overwrite process data of the master
			/// </summary>
			EcMasterDotNet.ECError ForceProcessDataBits(uint dwClientId, bool bOutputData, uint dwBitOffsetPd, ushort wBitLength, byte[] abyData, uint dwTimeout);
			/// <summary>
			/// Release process data after ForceProcessData()
			/// </summary>
			EcMasterDotNet.ECError ReleaseProcessDataBits(uint dwClientId, bool bOutputData, uint dwBitOffsetPd, ushort wBitLength, uint dwTimeout);

			/// <summary>
			/// Release all forced process data
			/// </summary>
			EcMasterDotNet.ECError ReleaseAllProcessDataBits(uint dwClientId, uint dwTimeout);


            // EcMasterDotNet PCORE Interface: Cyclic commands
            /// <summary>
            /// Send a single EtherCAT raw telegram
            /// </summary>
            EcMasterDotNet.ECError TferSingleRawCmd(uint dwSlaveId, byte byCmd, uint dwMemoryAddress, byte[] pvData, ushort wLen, uint dwTimeout);
            /// <summary>
            /// Force collection of slave statistics
            /// </summary>
            EcMasterDotNet.ECError ForceSlvStatCollection();
            /// <summary>
            /// Retrieve slave statistics for independent polling
            /// </summary>
            EcMasterDotNet.ECError GetSlvStatistics(uint dwSlaveId, out EcMasterDotNet.DN_EC_T_SLVSTATISTICS_DESC oStatistics);

            // EcMasterDotNet PCORE Interface: Communication commands
            /// <summary>
            /// Read a local register of an EtherCAT slave.
            /// </summary>
            EcMasterDotNet.ECError ReadSlaveRegister(bool bFixedAddress, ushort wSlaveAddress, ushort wRegisterOffset, byte[] pvData, ushort wLen, uint dwTimeout);
            /// <summary>
            /// Read DL Information of a slave
            /// </summary>
            EcMasterDotNet.ECError ReadSlaveIdentification(bool bFixedAddress, ushort wSlaveAddress, ushort wAdo, ref ushort pwValue, uint dwTimeout);
            /// <summary>
            /// Write a local register of an EtherCAT slave
            /// </summary>
            EcMasterDotNet.ECError WriteSlaveRegister(bool bFixedAddress, ushort wSlaveAddress, ushort wRegisterOffset, byte[] pvData, ushort wLen, uint dwTimeout);
            /// <summary>
            /// Read a word (16 Bit) from the EEPROM of a slave.
            /// </summary>
            EcMasterDotNet.ECError ReadSlaveEeprom(bool bFixedAddressing, ushort wSlaveAddress, ushort wEepromStartOffset, byte[] pwReadData, uint dwReadLen, out uint pdwNumOutData, uint dwTimeout);
            /// <summary>
            /// Write a word (16 Bit) to the EEPROM of a slave.
            /// </summary>
            EcMasterDotNet.ECError WriteSlaveEeprom(bool bFixedAddressing, ushort wSlaveAddress, ushort wEepromStartOffset, byte[] pwWriteData, uint dwWriteLen, uint dwTimeout);
            /// <summary>
            /// Upload a given file from an EtherCAT FoE slave using FoE protocol
            /// </summary>
            EcMasterDotNet.ECError FoeFileUpload(uint dwSlaveId, string achFileName, uint dwFileNameLen, byte[] pbyData, uint dwDataLen, out uint pdwOutDataLen, uint dwPassWd, uint dwTimeout);
            /// <summary>
            /// Upload a given file from an EtherCAT FoE slave in a non-blocking manner
            /// </summary>
            EcMasterDotNet.ECError FoeUploadReq(IntPtr pMbxTfer, uint dwSlaveId, string achFileName, uint dwFileNameLen, uint dwPassword, uint dwTimeout);
            /// <summary>
            /// Download a given file to an EtherCAT FoE slave using FoE protocol
            /// </summary>
            EcMasterDotNet.ECError FoeFileDownload(uint dwSlaveId, string achFileName, uint dwFileNameLen, byte[] pbyData, uint dwDataLen, uint dwPassWd, uint dwTimeout);
            /// <summary>
            /// Download a given file to an EtherCAT FoE slave in a non-blocking manner
            /// </summary>
            EcMasterDotNet.ECError FoeDownloadReq(IntPtr pMbxTfer, uint dwSlaveId, string achFileName, uint dwFileNameLen, uint dwPassword, uint dwTimeout);

            // EcMasterDotNet PCORE Interface: Bus Configuration and Topology commands
            /// <summary>
            /// Select EEPROM area
            /// </summary>
            EcMasterDotNet.ECError SetBusCnfReadProp(EcMasterDotNet.DN_EC_T_eEEPENTRY eEepromEntry, uint dwTimeout);
            /// <summary>
            /// Scan Bus to find out the topology and slaves.
            /// </summary>
            EcMasterDotNet.ECError ScanBus(uint dwTimeout);
            /// <summary>
            /// Declared next to ScanBus with the same timeout parameter. Master forwards it
            /// directly to the library.
            /// </summary>
            EcMasterDotNet.ECError RescueScan(uint dwTimeout);
            /// <summary>
            /// Return scan bus status.
            /// </summary>
            EcMasterDotNet.ECError GetScanBusStatus(out EcMasterDotNet.SB_STATUS_NTFY_DESC oSbStatus);
            /// <summary>
            /// Get SlaveId from station address
            /// </summary>
            uint GetSlaveId(ushort wStationAddress);
            /// <summary>
            /// Retrieve master slave info for an specified slave.
            /// </summary>
            EcMasterDotNet.ECError GetSlaveFixedAddr(uint dwSlaveId, out ushort pwFixedAddr);
            /// <summary>
            /// Retrieve master slave info for an specified slave.
            /// </summary>
            EcMasterDotNet.ECError GetSlaveInfo(bool bFixedAddress, ushort wSlaveAddress, out EcMasterDotNet.DN_EC_T_GET_SLAVE_INFO pGetSlaveInfo);
            /// <summary>
            /// Returns the slave topology info from the scanned bus.
            /// </summary>
            EcMasterDotNet.ECError GetCfgSlaveInfo(bool bStationAddress, ushort wSlaveAddress, out EcMasterDotNet.DN_EC_T_CFG_SLAVE_INFO pSlaveInfo);
            /// <summary>
            /// Returns the slave topology info from the scanned bus.
            /// </summary>
            EcMasterDotNet.ECError GetBusSlaveInfo(bool bStationAddress, ushort wSlaveAddress, out EcMasterDotNet.DN_EC_T_BUS_SLAVE_INFO pSlaveInfo);
            /// <summary>
            /// Return the number of slaves after scanning the bus.
            /// </summary>
            /// <returns>Number of connected slaves</returns>
            uint GetNumConnectedSlaves();
            /// <summary>
            /// Return number of input process variable of an specified slave.
            /// </summary>
            EcMasterDotNet.ECError GetSlaveInpVarInfoNumOf(bool bFixedAddress, ushort wSlaveAddress, out ushort pwSlaveInpVarInfoNumOf);
            /// <summary>
            /// Return number of output process variable of an specified slave.
            /// </summary>
            EcMasterDotNet.ECError GetSlaveOutpVarInfoNumOf(bool bFixedAddress, ushort wSlaveAddress, out ushort pwSlaveOutpVarInfoNumOf);
            /// <summary>
            /// Retrieve an array of input process variable of an specified slave.
            /// </summary>
            EcMasterDotNet.ECError GetSlaveInpVarInfoEx(bool bFixedAddress, ushort wSlaveAddress, ushort wNumOfVarsToRead, out EcMasterDotNet.DN_EC_T_PROCESS_VAR_INFO_EX[] pSlaveProcVarInfoEntries, out ushort pwReadEntries);
            /// <summary>
            /// Retrieve an array of output process variable of an specified slave.
            /// </summary>
            EcMasterDotNet.ECError GetSlaveOutpVarInfoEx(bool bFixedAddress, ushort wSlaveAddress, ushort wNumOfVarsToRead, out EcMasterDotNet.DN_EC_T_PROCESS_VAR_INFO_EX[] pSlaveProcVarInfoEntries, out ushort pwReadEntries);
            /// <summary>
            /// Retrieve an array of input process variable of an specified slave.
            /// </summary>
            EcMasterDotNet.ECError GetSlaveInpVarInfo(bool bFixedAddress, ushort wSlaveAddress, ushort wNumOfVarsToRead, out EcMasterDotNet.DN_EC_T_PROCESS_VAR_INFO[] pSlaveProcVarInfoEntries, out ushort pwReadEntries);
            /// <summary>
            /// Retrieve an array of output process variable of an specified slave.
            /// </summary>
            EcMasterDotNet.ECError GetSlaveOutpVarInfo(bool bFixedAddress, ushort wSlaveAddress, ushort wNumOfVarsToRead, out EcMasterDotNet.DN_EC_T_PROCESS_VAR_INFO[] pSlaveProcVarInfoEntries, out ushort pwReadEntries);

            // EcMasterDotNet PCORE Interface: ADS over EtherCAT commands
            /// <summary>
            /// Return number of AoE-net ID of an specified slave.
            /// </summary>
            EcMasterDotNet.ECError AoeGetSlaveNetId(uint dwSlaveId, out EcMasterDotNet.DN_EC_T_AOE_NETID poAoeNetId);
            /// <summary>
            /// Send an ADS read request
            /// </summary>
            EcMasterDotNet.ECError AoeRead(uint dwSlaveId, ref EcMasterDotNet.DN_EC_T_AOE_NETID poTargetNetId, ushort wTargetPort, uint dwIndexGroup, uint dwIndexOffset, uint dwDataLength, byte[] pbyData, out uint pdwDataOutLen, out uint pdwErrorCode, out uint pdwCmdResult, uint dwTimeout);
            /// <summary>
            /// Send an ADS write request
            /// </summary>
            EcMasterDotNet.ECError AoeWrite(uint dwSlaveId, EcMasterDotNet.DN_EC_T_AOE_NETID poTargetNetId, ushort wTargetPort, uint dwIndexGroup, uint dwIndexOffset, uint dwDataLength, byte[] pbyData, out uint pdwErrorCode, out uint pdwCmdResult, uint dwTimeout);
            /// <summary>
            /// Send an ADS read write request
            /// </summary>
            EcMasterDotNet.ECError AoeReadWrite(uint dwSlaveId, EcMasterDotNet.DN_EC_T_AOE_NETID poTargetNetId, ushort wTargetPort, uint dwIndexGroup, uint dwIndexOffset, uint dwReadDataLen, uint dwWriteDataLen, byte[] pbyData, out uint pdwDataOutLen, out uint pdwErrorCode, out uint pdwCmdResult, uint dwTimeout);

            /// <summary>
            /// Read source MAC address of master interface
            /// </summary>
            EcMasterDotNet.ECError GetSrcMacAddress(out EcMasterDotNet.DN_ETHERNET_ADDRESS pMacSrc);

        }

        #endregion Interfaces
    }
    #endregion Class EcMasterUnit
}
