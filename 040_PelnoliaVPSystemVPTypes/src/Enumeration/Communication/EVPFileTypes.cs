namespace Pelnolia.VPSystem.VPTypes.Enumeration.Communication
{
    /// <summary>
    /// Enumeration of available file types.
    /// </summary>
    public enum EVPFileTypes
    {
        /// <summary>
        /// Firmware is 0, so an unset file type reads as Firmware.
        /// </summary>
        Firmware = 0,
        Fpga = 1,
        PlcPrograms = 2,
        HmiFiles = 3,

        Block = 4,
        Wld = 5
    }
}
