namespace EcResources.Logger
{
    /// <summary>
    /// Messages that LogManager.LogMsg(LogMsg, args) logs. Each value is the id of its text in the
    /// language table (format items {0}... take the args). The level follows from the value:
    /// from EErr on error, from EWarn on warning, from EInfo on info, below EInfo debug.
    /// </summary>
    public enum LogMsg
    {
        EInfo = 7000,

        EEniGenerated = 7001,

        EStateFileWrite = 7002,

        EWarn = 7100,

        EStateFileOverwriteDisabled = 7101,

        FeatureNotSupportedByMaster = 7102,

        EErr = 7200,

        EErrInternal = 7201,

        EInternalError = 7202,

        EErrInvalidUserConfigFileData = 7203,

        EEniGenerationFailed = 7204,

        EStateFileNotWriteable = 7205,

        ITG_FILE_COPY_FAILED = 7206,

        IFG_FILE_COPY_FAILED = 7207,

        IDG_DELETE_FILE_FAILED = 7208,

        IEG_EXPORT_FILE_FAILED = 7209,

        File_IO_EmiDeleteFailed = 7210,

        EtherCAT_EsiEmiRefLoadingEx = 7211,

        EtherCAT_EsiEmiDeletionEx = 7212,
    }
}
