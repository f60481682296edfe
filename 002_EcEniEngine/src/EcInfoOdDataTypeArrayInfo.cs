namespace EcEniEngine
{
    /// <summary>
    /// One dimension of an array data type.
    /// </summary>
    public class EcInfoOdDataTypeArrayInfo
    {
        public uint LBound { get; set; }
        public uint Elements { get; set; }
    }
}
