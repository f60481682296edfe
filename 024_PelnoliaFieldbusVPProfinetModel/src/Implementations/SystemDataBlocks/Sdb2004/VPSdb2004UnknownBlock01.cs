namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2004
{
    /// <summary>
    /// Part 01 of a SDB 2004 whose meaning is not decoded; kept with the body it
    /// was read with.
    /// </summary>
    internal class VPSdb2004UnknownBlock01 : VPSdb2004BaseBlock
    {
    }
}
