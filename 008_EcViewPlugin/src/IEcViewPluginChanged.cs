/*
 * Declares the host callback interface that EcViewPluginBase forwards to, and the command codes
 * that ExecuteCmd takes along with an untyped argument array.
 */
namespace EcViewPlugin
{
    public enum EcCmd
    {
        /// <summary>
        /// Members have no explicit values and are numbered from zero in declaration order, so
        /// inserting or reordering them changes their numeric codes.
        /// </summary>
        ELoadConfiguration,
        EExportEni,
        EExportProcessVariables,
        EScanBus,
        EEnableDiagMode,
        EExit,
        EHideToolBar,
        ESetEmiFeature,
        ESetGlobalEmiFeature,
        EGetEditCustomProperties,
        EUpdateDependencies,
        ELogMsg,
        ESetViewModelSettings,
        EGetDirPath,
        ELoadEmiFromStream,
        ENewConfiguration,
        EAddBlockedSlaveRule,
        EGetViewModelSettings,
        EGetOemLicenseData,
        EGetEmiFeature,
        EEnableGatewayMasters,
        EExportEbi,
    }

    public interface IEcViewPluginChanged
    {
        void SendPluginNotification(object data, string msg);
        string LoadString(int langId);

        object ExecuteCmd(EcCmd cmd, object[] data);
    }
}
