namespace EcEniEngine
{
    /// <summary>
    /// The port of the previous slave that a slave is connected to (ENI PreviousPort).
    /// </summary>
    public class EcConfigPortConnection
    {
        public uint PhysAddr { get; set; }

        internal EcPortNumber Port { get; set; }
    }
}
