namespace EcEniEngine
{
    /// <summary>
    /// A trace variable placed in the input process image.
    /// </summary>
    public class EcDependencyTraceVariable
    {
        public EcDependencyTraceVariable(EcConfigDeviceTraceVariable settings)
        {
            Settings = settings;
        }

        public EcConfigDeviceTraceVariable Settings { get; private set; }
        public uint BitOffset { get; set; }
    }
}
