/*
 * Gathers an axis's configuration: owner axis, app and hardware types, supported functions,
 * encoder, user units, dynamic and position limits, and machine cycle settings, all settable.
 * Double-axis state, sibling DB number and sibling axis are read-only. It loads from and saves to
 * an XML element and also declares CalculateValues.
 */
using System.Xml.Linq;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPObjects.VPElements.MotionControl
{
    public interface IVPAxisConfiguration
    {
        IVPMcAxis OwnerAxis { get; set; }
        EVPMcAxisAppType AxisAppType { get; set; }
        EVPMcAxisHwType AxisHwType { get; set; }
        IVPSupportedFunctions SupportedFunctions { get; set; }
        IVPEncoderConfiguration EncoderConfiguration { get; set; }
        IVPUserUnits UserUnits { get; set; }
        IVPDynamicLimits DynamicLimits { get; set; }
        IVPPositionLimits PositionLimits { get; set; }
        IVPMachineCycleConfiguration MachineCycleConfiguration { get; set; }

        bool IsDoubleAxis { get; }
        uint SiblingDbNumber { get; }
        IVPMcAxis SiblingAxis { get; }

        void Load(XElement dataObject);

        void Save(XElement dataObject);

        void CalculateValues();
    }
}
