using System.Linq;

namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    /// <summary>
    /// Enumeration of job types.
    /// </summary>
    public enum EVPJobTypes
    {
        /// <summary>
        /// The undefined
        /// </summary>
        Undefined = -1,
        /// <summary>
        /// Login on online device  
        /// </summary>
        Login = 0x1001,
        /// <summary>
        /// Logout on online device
        /// </summary>
        Logout = 0x1002,
        /// <summary>
        /// Read file from the controller
        /// </summary>
        ReadFile = 0x2006,
        /// <summary>
        /// Write file to the controller
        /// </summary>
        WriteFile = 0x2005,
        /// <summary>
        /// Read value from device
        /// </summary>
        ReadValues = 0x2001,
        /// <summary>
        /// Write value to device
        /// </summary>
        WriteValues = 0x2002,
        /// <summary>
        /// Change state of the client  
        /// </summary>
        ChangeClientState = 0x1006,
        /// <summary>
        /// The change state of job
        /// </summary>
        ChangeJobState = 0x100a,
        /// <summary>
        /// Send command to the device
        /// </summary>
        SendCmd = 0x2003,
        /// <summary>
        /// The clear values from list
        /// </summary>
        DeleteValuesFromList = 0x100b,
        /// <summary>
        /// The scan mpi net
        /// </summary>
        ScanDevicesMpi = 0x1005,
        /// <summary>
        /// The get recursed file list from device
        /// </summary>
        GetFileList = 0x2008,
        /// <summary>
        /// Server error.
        /// </summary>
        ServerError = 0x3001,
        /// <summary>
        /// Change state of the device
        /// </summary>
        ChangeDeviceState = 0x3002,
        /// <summary>
        /// Cyclic reads the value.
        /// </summary>
        CyclicReadValue = 0x0,
        /// <summary>
        /// The get device state
        /// </summary>
        GetDeviceState = 0x1004,
        /// <summary>
        /// The delete file
        /// </summary>
        DeleteFile = 0x2007,
        /// <summary>
        /// Send Cyclic read system data q.e
        /// </summary>
        GetSystemValues = 0x2009,
        /// <summary>
        /// The get protection level
        /// </summary>
        GetProtectionLevel = 0x200a,
        /// <summary>
        /// Compressing command to device
        /// </summary>
        Compress = 0x3006,
        GetOrderNr = 0x200b,
        GetIdentData = 0x200d,
        CheckIdentData = 0x200c,
        GetErrorLeds = 0x200e,
        PasswordRequired = 0x200f,
        SendPassword = 0x2010,
        GetDBCount = 0x2011,
        GetDBList = 0x2012,
        GetDBLength = 0x2013,
        /// <summary>
        /// CheckCyclicState 0x1 sits beside CyclicReadValue 0x0, apart from the 0x1000 to 0x3006
        /// codes.
        /// </summary>
        CheckCyclicState = 0x1,
        TelegramFailure = 0x3003,
        ScanDeviceTcp = 0x100c,
        ChangeAliveTimeOut = 0x1003, //Net Ver 2 module
        /// <summary>
        /// 0x2010 | (0x1 &lt;&lt; 2) = 0x2014; DeleteFolder and SetIpAddress give 0x2015 and
        /// 0x2016, filling the gap before StartBlockMonitoring 0x2017.
        /// </summary>
        CreateFolder = 0x2010 | (0x1 << 2),
        DeleteFolder = 0x2011 | (0x1 << 2),
        SetIpAddress = 0x2012 | (0x1 << 2),
        CheckServer = 0x3004,
        StartBlockMonitoring = 0x2017,
        UpdateBlockMonitoring = 0x2018,
        EndBlockMonitoring = 0x2019,
        CheckMonitoringActive = 0x201a,
        CompleteScanDevices = 0x3005,
        GetBlockNumbers = 0x201c,
        GetPlcInfos = 0x201d,
        GetCommunicationData = 0x201e,
        GetMemoryData = 0x201f,
        GetWorkMemoryType = 0x2020,
        /// <summary>
        /// Listed out of order; 0x201b lies between CheckMonitoringActive 0x201a and
        /// GetBlockNumbers 0x201c.
        /// </summary>
        GetDiagnosticBuffer = 0x201b,
        GetCycleData = 0x2021,
        /// <summary>
        /// From here on values are implicit: GetCycleData 0x2021 + 1 = 0x2022, up to GetRecordData
        /// 0x2031. Add new jobs only at the end, or every later code shifts.
        /// </summary>
        GetBStack,
        GetUStack,
        GetLStack,
        GetSupportedObs,
        ReadPlcClock,
        SetPlcClock,
        ResetPlc,
        GetSmDiagInfo,
        GetSmDiagData,
        GetSmDiagDataLog,
        CheckIfLogin,
        SetProfinetDeviceName,
        ProfinetFactoryReset,
        GetSzlData,
        RequestUniqueComm,
        GetRecordData,

        ConnectPhysical = 0x3010,
        ConnectionRecovered = 0x3011,
        ReadError = 0x3012,
        ReadSzlDAxT = 0x3013
    }
}
