namespace Pelnolia.Fieldbus.VPProfinet.Model
{
    /// <summary>
    /// Profinet slave element of a SLIO bus coupler.
    /// </summary>
    public interface IVPProfinetSlaveElementSlioCoupler : IVPProfinetSlaveElement
    {
    }
}
