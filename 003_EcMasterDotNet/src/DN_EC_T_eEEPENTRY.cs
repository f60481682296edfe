namespace EcMasterDotNet
{
    /// <summary>
    /// Slave EEPROM (SII) entries by word address; the revision number is at word 0x000C.
    /// </summary>
    public enum DN_EC_T_eEEPENTRY : uint
    {
        EC_T_EEPENTRY_REVISION = 0x000C
    }
}
