namespace Pelnolia.Fieldbus.VPEtherCAT.Model
{
    /// <summary>
    /// Defines the different event types that different components can fire
    /// </summary>
    public enum EVPEventType
    {
        /// <summary>
        /// These values select which handlers registered on IVPEthercatHandler run.
        /// </summary>
        SlaveAddressChanged,
        UpdateMainDialog,
        ShowWaitCursor,
        UpdateIpAddresses,
        AddressSpaceModelChanged,
        EtherCatMasterDeleteAddressFlagChanged,
        EtherCatMasterAddressesUpdated
    }
}
