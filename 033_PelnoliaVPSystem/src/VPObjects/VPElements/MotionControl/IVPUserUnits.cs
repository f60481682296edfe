/*
 * Holds an axis's user-unit data: factor and offset pairs for acceleration, velocity, position,
 * jerk and torque, a unit index with read-only text, cycle time, and a torque-control value with
 * default, minimum and maximum. LoadDefault seeds the data from a device definition, and
 * CalculateValues takes an axis type that defaults to a virtual axis. WriteValues feeds an axis
 * reference, and Load and Save use an XElement.
 */
using System.Xml.Linq;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPObjects.VPElements.MotionControl
{
    public interface IVPUserUnits
    {

        double  FactorAcceleration          { get; set; }
        /// <summary>
        /// The acceleration, velocity, position and jerk offsets are float while their factors are
        /// double; OffsetTorque is double.
        /// </summary>
        float   OffsetAcceleration          { get; set; }
        double  FactorVelocity              { get; set; }
        float   OffsetVelocity              { get; set; }
        double  FactorPosition              { get; set; }
        float   OffsetPosition              { get; set; }
        double  FactorJerk                  { get; set; }
        float   OffsetJerk                  { get; set; }
        uint    AxisUnitIndex               { get; set; }
        string  AxisUnitText                { get; } 
        uint    CycleTime                   { get; set; }
        double  TorqueControl               { get; set; }
        double  TorqueControlDefault        { get; set; }
        double  TorqueControlMin            { get; set; }
        double  TorqueControlMax            { get; set; }
        double  FactorTorque                { get; set; }
        double  OffsetTorque                { get; set; }
        IVPAxisConfiguration OwnerAxisConfiguration    { get; set; }

        void LoadDefault        (IVPMcDeviceDefinition deviceDefinition);
        void CalculateValues    (EVPMcAxisPhysicalType axisType = EVPMcAxisPhysicalType.VirtualAxis);
        void WriteValues        (object ownerAxisRef);
        void Load               (XElement dataObject);
        void Save               (XElement dataObject);
    }
}
