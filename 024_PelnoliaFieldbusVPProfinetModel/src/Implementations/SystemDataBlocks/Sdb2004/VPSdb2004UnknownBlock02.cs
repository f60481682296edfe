namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2004
{
    /// <summary>
    /// Part 02 of a SDB 2004 whose meaning is not decoded; written only in OB61 synchronous mode; kept with the body it
    /// was read with.
    /// </summary>
    internal class VPSdb2004UnknownBlock02 : VPSdb2004BaseBlock
    {
    }
}
