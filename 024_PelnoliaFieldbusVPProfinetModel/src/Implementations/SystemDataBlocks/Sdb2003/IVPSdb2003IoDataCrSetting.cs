namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2003
{
    /// <summary>
    /// IO data communication relation setting of a Profinet device, written into the SDB 2003
    /// IO data CR block.
    /// </summary>
    public interface IVPSdb2003IoDataCrSetting
    {
    }
}
