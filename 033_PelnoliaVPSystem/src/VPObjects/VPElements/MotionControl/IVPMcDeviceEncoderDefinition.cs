/*
 * Describes one encoder a device offers: type code, incremental or absolute kind, bit and
 * increment maximums, a read-only caption and resolution list, and a test against a hardware type
 * string.
 */
using System.Collections.Generic;

namespace Pelnolia.VPSystem.VPObjects.VPElements.MotionControl
{
    public interface IVPMcDeviceEncoderDefinition
    {
        string          TypeCode            { get; set; }
        bool            IsIncremental       { get; set; }
        bool            IsAbsolute          { get; set; }
        int             MaximumBits         { get; set; }
        int             MaximumIncrements   { get; set; }
        string          UiCaption           { get; }
        List<string>    ResolutionValues    { get; }

        bool IsValidHardware(string hardwareType);
    }
}
