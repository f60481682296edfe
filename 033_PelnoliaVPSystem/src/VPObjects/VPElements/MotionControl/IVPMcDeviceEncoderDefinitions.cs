/*
 * Holds a device's encoder definitions in a collection, filled by Load from an XElement.
 */
using System.Collections.ObjectModel;
using System.Xml.Linq;

namespace Pelnolia.VPSystem.VPObjects.VPElements.MotionControl
{
    public interface IVPMcDeviceEncoderDefinitions
    {
        Collection<IVPMcDeviceEncoderDefinition> DeviceEncoderDefinitions { get; set; }
        void Load(XElement xEncoderDefinitions);
    }
}
