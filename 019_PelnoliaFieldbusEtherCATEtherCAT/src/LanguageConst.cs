namespace Pelnolia.Fieldbus.EtherCAT.EtherCATManager
{
    /// <summary>
    /// Text ids of the EtherCAT Manager's error messages, read with EcLanguageManager.GetText.
    /// </summary>
    public static class LanguageConst
    {
        public static class ErrorList
        {
            public enum ErrorTxt : long
            {
                Error_Message = 29190,
                Error_CopyWldToCpu = 29191,
                Error_ECCFG_UnsupportedPlc = 29192,
                Error_ECCFG_NoValidMasterConfig = 29193,
                Error_ECCFG_InvalidProjectFile = 29194
            }
        }
    }
}
