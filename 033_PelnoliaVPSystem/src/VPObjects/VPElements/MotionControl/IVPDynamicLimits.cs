/*
 * Holds an axis's velocity, acceleration, deceleration, jerk and torque limits as Sys and App
 * pairs, App values in user units, and torque-ramp values with default, minimum and maximum.
 * LoadDefault seeds the limits from a device definition. CalculateValues and CalculateRawValues
 * are the two calculation entry points. WriteValues passes the values into an axis reference
 * object, and Load and Save persist them through an XElement. OwnerAxisConfiguration links the
 * limits back to the axis configuration they belong to.
 */
using System.Xml.Linq;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPObjects.VPElements.MotionControl
{
    public interface IVPDynamicLimits
    {
        // variables
        double          MaxVelocitySys               { get; set; }
        double          MaxVelocityApp               { get; set; }
        double          MaxAccelerationSys           { get; set; }
        double          MaxAccelerationApp           { get; set; }
        double          MaxDecelerationSys           { get; set; }
        double          MaxDecelerationApp           { get; set; }
        double          MaxJerkSys                   { get; set; }
        double          MaxJerkApp                   { get; set; }
        int             MaxTorqueSys                 { get; set; }
        int             MaxTorqueApp                 { get; set; }
        int             EmergencyDeceleration        { get; set; }
        IVPAxisConfiguration OwnerAxisConfiguration    { get; set; }
        double          MaxJerkAppUserUnits          { get; set; }
        double          MaxDecelerationAppUserUnits  { get; set; }
        double          MaxAccelerationAppUserUnits  { get; set; }
        double          MaxVelocityAppUserUnits      { get; set; }
        int             MaxTorqueAppUserUnits        { get; set; }

        double          MaxTorqueRampApp             { get; set; }
        double          TorqueRamp                   { get; set; }
        double          TorqueRampDefault            { get; set; }
        double          TorqueRampMin                { get; set; }
        double          TorqueRampMax                { get; set; }
        /// <summary>
        /// MaxValue is get-only, so callers can read this bound but cannot change it through the
        /// interface.
        /// </summary>
        uint MaxValue { get; }

        // methods
        void LoadDefault        (IVPMcDeviceDefinition deviceDefinition);
        /// <summary>
        /// The axisType parameter is optional; a call without it calculates for
        /// EVPMcAxisPhysicalType.VirtualAxis.
        /// </summary>
        void CalculateValues    (EVPMcAxisPhysicalType axisType = EVPMcAxisPhysicalType.VirtualAxis);
        void CalculateRawValues ();
        void WriteValues        (object ownerAxisRef);
        void Load               (XElement dataObject);
        void Save               (XElement dataObject);
    }
}
