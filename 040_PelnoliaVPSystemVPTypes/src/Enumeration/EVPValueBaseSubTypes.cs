namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    /// <summary>
    /// Enumeration of all available subtypes when only type code object could not give enough information.
    /// </summary>
    public enum EVPValueBaseSubTypes : byte
    {
        /// <summary>
        /// Implicit byte values run from SystemType 0 to DiagnosticBuffer 12; append new members to
        /// keep existing numbers.
        /// </summary>
        SystemType,
        ByteArray,
        String80,
        ValueArray,
        UShortArray,
        FileList,
        DeviceInfoArray,
        NetworkDeviceArray,
        RequestInfo,
        StatusCallingInfo,
        MemoryData,
        BStackArray,
        DiagnosticBuffer,
    };
}
