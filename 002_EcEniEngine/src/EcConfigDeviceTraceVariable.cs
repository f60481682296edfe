namespace EcEniEngine
{
    /// <summary>
    /// A trace variable of the master, placed in the input process image.
    /// </summary>
    public class EcConfigDeviceTraceVariable
    {
        public string Name { get; set; }
        public uint BitSize { get; set; }
        public string DataType { get; set; }
    }
}
