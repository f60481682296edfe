/*
 * Holds an axis's minimum and maximum position limits as enable switches, raw long values,
 * user-unit values and Hi/Lo int halves. CalculateValues, whose axis type defaults to a virtual
 * axis, and CalculateRawValues are the two calculation steps. WriteValues passes the limits to an
 * axis reference object, and Load and Save use an XElement. OwnerAxisConfiguration links back to
 * the owning axis configuration.
 */
using System.Xml.Linq;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPObjects.VPElements.MotionControl
{
    public interface IVPPositionLimits
    {
        bool        EnableMinPos           { get; set; }
        bool        EnableMaxPos           { get; set; }
        long        MinPosition            { get; set; }
        long        MaxPosition            { get; set; }
        double      MinPositionUserUnit    { get; set; }
        double      MaxPositionUserUnit    { get; set; }
        int         MinPositionHi          { get; set; }
        int         MinPositionLo          { get; set; }
        int         MaxPositionHi          { get; set; }
        int         MaxPositionLo          { get; set; }
        IVPAxisConfiguration OwnerAxisConfiguration    { get; set; }

        void CalculateValues                 (EVPMcAxisPhysicalType axisType = EVPMcAxisPhysicalType.VirtualAxis);
        void CalculateRawValues              ();
        void WriteValues                     (object ownerAxisRef);
        void Load                            (XElement dataObject);
        void Save                            (XElement dataObject);
    }
}
