/*
 * Communication settings for an axis: owner axis, motion bus type, mapping type, profile version,
 * pointer offsets, and cyclic and acyclic configurations, all settable and loaded from or saved to
 * an XML element.
 */
using System.Xml.Linq;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;

namespace Pelnolia.VPSystem.VPObjects.VPElements.MotionControl
{
    public interface IVPComConfiguration
    {
        void Load(XElement dataObject);

        void Save(XElement dataObject);

        IVPMcAxis OwnerAxis { get; set; }
        EVPMotionBusType BusType { get; set; }
        EVPMotionMappingType MotionMappingType { get; set; }
        uint ProfileVersion { get; set; }
        IVPPointerOffsets PointerOffsets { get; set; }
        IVPCyclicComConfiguration CyclicComConfiguration { get; set; }
        IVPAcyclicComConfiguration AcyclicComConfiguration { get; set; }
    }
}
