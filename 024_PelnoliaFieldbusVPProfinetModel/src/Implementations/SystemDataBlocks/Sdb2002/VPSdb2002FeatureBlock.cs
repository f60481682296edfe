namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2002
{
    /// <summary>
    /// Feature block of a SDB 2002 (id 0xF3); read and shown as the base block keeps it.
    /// </summary>
    internal class VPSdb2002FeatureBlock : VPSdb2002BaseBlock
    {
    }
}
