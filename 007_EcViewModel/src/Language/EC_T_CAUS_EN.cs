namespace EcViewModel
{
    /// <summary>
    /// Text ids of the master error messages of the slave diagnosis (this build's own numbers);
    /// DeviceViewModel.ShowMasterError formats them with the master's last error.
    /// </summary>
    public static class EC_T_CAUS_EN
    {
        public const int eCAUSLIB_Diag_History_Failed_Write = 95601;
        public const int eCAUSLIB_Diag_SoE_Failed_Read = 95602;
        public const int eCAUSLIB_Diag_SoE_Failed_Write = 95603;
    }
}
