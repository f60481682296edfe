/*
 * Describes an axis's encoder setup: encoder type, internal and external single-turn and
 * multi-turn resolutions, the minimum and maximum bounds of the external resolutions, a mask,
 * shift settings and the selected device encoder definition. A device definition drives
 * LoadDefault and InitializeEncoders. GetEncoders lists candidate encoder definitions for a
 * physical axis, and IsEmpty gives a yes/no test of the configuration. Load, Save and WriteValues
 * move the settings to and from XML and an axis reference object.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Pelnolia.VPSystem.VPObjects.VPComponents;

namespace Pelnolia.VPSystem.VPObjects.VPElements.MotionControl
{
    public interface IVPEncoderConfiguration
    {
        EVPEncoderType              EncoderType                     { get; set; }
        ushort                      InternResolutionSingle          { get; set; }
        ushort                      InternResolutionMulti           { get; set; }
        ushort                      ExternResolutionSingle          { get; set; }
        ushort                      ExternResolutionMulti           { get; set; }
        uint                        ExternMask                      { get; set; }
        ushort                      ShiftFactor                     { get; set; }
        bool                        ShiftDirection                  { get; set; }
        ushort                      ExternResolutionSingleMinimum   { get; set; }
        ushort                      ExternResolutionSingleMaximum   { get; set; }
        ushort                      ExternResolutionMultiMinimum    { get; set; }
        ushort                      ExternResolutionMultiMaximum    { get; set; }
        bool                        IsConfigurationEditable         { get; set; }
        IVPMcDeviceEncoderDefinition ActualEncoder                  { get; set; }
        /// <summary>
        /// LastSaveEncoderType is kept as a string, apart from the typed EncoderType property.
        /// </summary>
        string                      LastSaveEncoderType             { get; set; }

        void LoadDefault                (IVPMcDeviceDefinition deviceDefinition);
        bool IsEmpty                    ();
        /// <summary>
        /// The result is an IEnumerable, so a caller that needs a count or several passes should
        /// materialize it first.
        /// </summary>
        IEnumerable<IVPMcDeviceEncoderDefinition> GetEncoders (IVPPhysicalMotionControlAxis axis);
        void InitializeEncoders         (IVPMcDeviceDefinition deviceDefinition);
        void Load                       (XElement dataObject);
        void Save                       (XElement dataObject);
        void WriteValues                (object axisRef);
    }
}
