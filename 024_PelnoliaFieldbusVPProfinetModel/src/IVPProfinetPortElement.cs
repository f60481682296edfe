using Pelnolia.VPSystem.VPObjects.VPElements;

namespace Pelnolia.Fieldbus.VPProfinet.Model
{
    /// <summary>
    /// Port of a Profinet interface; the slave and i-device elements caption it after the GSDML
    /// port subslot and give it a diagnostic address.
    /// </summary>
    public interface IVPProfinetPortElement : IVPElementCp
    {
        bool IsVirtualPort { get; set; }

        string SlotCaption { get; set; }

        string PortCaption { get; set; }

        uint DiagnosticAddress { get; set; }
    }
}
