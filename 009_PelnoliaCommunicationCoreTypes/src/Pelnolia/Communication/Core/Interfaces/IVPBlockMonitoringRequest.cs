namespace Pelnolia.Communication.Core.Interfaces
{
    /// <summary>
    /// Which registers the block status (monitoring) of a block asks for.
    /// </summary>
    public interface IVPBlockMonitoringRequest
    {
        bool LinkResult { get; set; }

        bool StateBit { get; set; }

        bool ShowStateWord { get; set; }

        bool ShowStandardRegister { get; set; }

        bool ShowAddressRegister1 { get; set; }

        bool ShowAddressRegister2 { get; set; }

        bool ShowAccumulator2 { get; set; }

        bool ShowIndirectAddress { get; set; }

        bool ShowDataBlockRegister1 { get; set; }

        bool ShowDataBlockRegister2 { get; set; }
    }
}
