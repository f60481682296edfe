namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2002
{
    /// <summary>
    /// Time synchronisation block of a SDB 2002 (id 0x13); read and shown as the base block keeps it.
    /// </summary>
    internal class VPSdb2002TimeSynchronisationBlock : VPSdb2002BaseBlock
    {
    }
}
