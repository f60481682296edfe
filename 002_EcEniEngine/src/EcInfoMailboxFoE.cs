namespace EcEniEngine
{
    /// <summary>
    /// FoE (file access over EtherCAT) support of a slave.
    /// </summary>
    public class EcInfoMailboxFoE
    {
    }
}
