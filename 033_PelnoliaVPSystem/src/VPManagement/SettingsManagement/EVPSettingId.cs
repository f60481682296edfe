namespace Pelnolia.VPSystem.VPManagement.SettingsManagement
{
    /// <summary>
    /// Ids of the settings that the default settings (Properties.Resources.Settings) define.
    /// </summary>
    public enum EVPSettingId : uint
    {
        ApplicationLanguage = 1001,
        MnemonicLanguage = 1002,
        AddressingType = 1201,
        SymbolicAddressingPrefix = 1202,
        IsDialogSupportActive = 1203,
        ActiveSymbolicFormat = 1204,
        TypeSafetyForOperandsProgrammingGraphical = 1211,
        IsOperandInfoVisible = 1221
    }
}
