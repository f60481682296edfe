/*
 * Describes one motion-control device type: an int type, an info string, collections of mapping
 * and parameter-info definitions, default settings, mapping information and encoder definitions,
 * all settable. Validity, hardware type and short info are each queried by product code and vendor
 * id.
 */
using System.Collections.ObjectModel;
using Pelnolia.VPSystem.VPObjects.VPElements.MotionControl;

namespace Pelnolia.VPSystem.VPObjects.VPElements
{
    public interface IVPMcDeviceDefinition
    {
        int DeviceType { get; set; }
        string DeviceInfo { get; set; }
        Collection<IVPMcDeviceMappingDefinition> MappingDefinitions { get; set; }
        Collection<IVPDeviceParameterInfoDefinition> ParameterInfoDefinitions { get; set; }
        IVPMcDeviceDefaultSettings DeviceDefaultSettings { get; set; }
        IVPMcDeviceMappingInformations MappingInformations { get; set; }
        IVPMcDeviceEncoderDefinitions DeviceEncoderDefinitions { get; set; }

        bool IsValid(uint productCode, uint vendorId);
        string GetHardwareType(uint productCode, uint vendorId);
        string GetShortInfo(uint productCode, uint vendorId);
    }
}
