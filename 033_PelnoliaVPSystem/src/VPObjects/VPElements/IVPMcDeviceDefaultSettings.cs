/*
 * Default limits and encoder settings for a motion-control device, loaded from an XML element.
 * Velocity, acceleration, deceleration and jerk are doubles and torque is an int, each with an
 * application and a system variant. The resolutions and shift factor are 16-bit unsigned values,
 * the extern mask is 32-bit unsigned, and the shift direction is a bool.
 */
using System;
using System.Xml.Linq;

namespace Pelnolia.VPSystem.VPObjects.VPElements
{
    public interface IVPMcDeviceDefaultSettings
    {
        int MaximumIncrementsOfRevolution { get; set; }

        double MaxVelocityApplication { get; set; }

        double MaxAccelerationApplication { get; set; }

        double MaxDecelerationApplication { get; set; }

        double MaxJerkApplication { get; set; }

        int MaxTorqueApplication { get; set; }

        double MaxVelocitySystem { get; set; }

        double MaxAccelerationSystem { get; set; }

        double MaxDecelerationSystem { get; set; }

        double MaxJerkSystem { get; set; }

        int MaxTorqueSystem { get; set; }

        UInt16 InternResolutionSingle { get; set; }

        UInt16 InternResolutionMulti { get; set; }

        UInt16 ExternResolutionSingle { get; set; }

        UInt16 ExternResolutionMulti { get; set; }

        UInt16 ShiftFactor { get; set; }

        bool ShiftDirection { get; set; }

        UInt32 ExternMask { get; set; }

        void Load(XElement xEntry);
    }
}
