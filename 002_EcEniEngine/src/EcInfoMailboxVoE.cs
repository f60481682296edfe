namespace EcEniEngine
{
    /// <summary>
    /// VoE (vendor specific protocol over EtherCAT) support of a slave.
    /// </summary>
    public class EcInfoMailboxVoE
    {
    }
}
