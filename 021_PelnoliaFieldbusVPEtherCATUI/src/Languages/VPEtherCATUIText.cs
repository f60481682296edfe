namespace Pelnolia.Fieldbus.VPEtherCAT.UI.Languages
{
    /// <summary>
    /// Text ids of this plug-in's screens (this build's own numbers; the texts come from the
    /// language data of VPEtherCATLanguageManager).
    /// </summary>
    public enum VPEtherCATUIText
    {
        IDS_ClickToView_SearchFiles = 61500100,
        IDS_ClickToView_CachedFilesList,
        IDS_Esi_SearchFiles,
        IDS_Esi_Directory_Is_Not_Changed,
        IDS_Esi_Installation_Succeed,
        IDS_Tab_EaAddressOverview,
        IDS_Tab_ParameterView,
        IDS_Tab_ExportEaAddresses,
        IDS_Tab_RestoreDefaultParameters
    }
}
