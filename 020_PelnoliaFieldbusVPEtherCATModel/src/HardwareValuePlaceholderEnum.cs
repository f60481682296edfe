namespace Pelnolia.Fieldbus.VPEtherCAT.Model
{
    /// <summary>
    /// Marks which part of a slave's data a byte of the I/O mapping holds. Zero is left for the
    /// bytes between slaves that belong to no slave.
    /// </summary>
    public enum HardwareValuePlaceholderEnum
    {
        ByteUnusedAvailable = 1,
        WordLow,
        WordHigh,
        DWordLow,
        DWordLowHigh,
        DWordHighLow,
        DWordHighHigh
    }
}
