namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2002
{
    /// <summary>
    /// Name of station block of a SDB 2002 (id 0x0C); read and shown as the base block keeps it.
    /// </summary>
    internal class VPSdb2002NameOfStationBlock : VPSdb2002BaseBlock
    {
    }
}
