/*
 * Collects the numeric settings of an axis's machine cycle: overflow and cycle values, range,
 * error numerator and denominator, minimum and maximum bounds, revolution counts, actual-position
 * limits and window, pole count and output frequency. Several of these also have permitted minimum
 * and maximum values. Some values appear twice, once as a long and once as an int pair with Hi and
 * Lo suffixes. LoadDefault seeds the settings from a device definition, and CalculateValues
 * derives values for a given physical axis type. WriteValues hands the settings to an axis
 * reference object, and Load and Save use an XElement.
 */
using System.Xml.Linq;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPObjects.VPElements.MotionControl
{
    public interface IVPMachineCycleConfiguration
    {
        EVPMcAxisSoftwareType   AxisSoftwareType         { get; set; }
        /// <summary>
        /// Overflow, Cycle, ErrorNumerator, ErrorDenominator, MinActPosition and MaxActPosition
        /// each also have a Hi/Lo int pair. This contract does not link the halves to the long
        /// value.
        /// </summary>
        long                    Overflow                 { get; set; }
        int                     OverflowHi               { get; set; }
        int                     OverflowLo               { get; set; }
        long                    Cycle                    { get; set; }
        int                     CycleHi                  { get; set; }
        int                     CycleLo                  { get; set; }
        float                   Range                    { get; set; }
        int                     ErrorNumeratorHi         { get; set; }
        int                     ErrorNumeratorLo         { get; set; }
        int                     ErrorDenominatorHi       { get; set; }
        int                     ErrorDenominatorLo       { get; set; }
        double                  Min                      { get; set; }
        double                  Max                      { get; set; }
        long                    IncrementsRevolution     { get; set; }
        long                    MotorRevolution1         { get; set; }
        long                    MotorRevolution2         { get; set; }
        long                    LastRevolution1          { get; set; }
        /// <summary>
        /// LastRevolution2 is an ordinary get/set property like LastRevolution1, only written over
        /// several lines.
        /// </summary>
        long
                                LastRevolution2
        {
            get;
            set;
        }
        double                  UnitRevolution           { get; set; }
        long                    MinValueLong             { get; set; }
        long                    MaxValueLong             { get; set; }
        float                   MinValueSingle           { get; set; }
        float                   MaxValueSingle           { get; set; }
        long                    ErrorNumerator           { get; set; }
        long                    ErrorDenominator         { get; set; }
        int                     MinActPositionHi         { get; set; }
        int                     MinActPositionLo         { get; set; }
        int                     MaxActPositionHi         { get; set; }
        int                     MaxActPositionLo         { get; set; }
        int                     ValidActPositionWindow   { get; set; }
        long                    MinActPosition           { get; set; }
        long                    MaxActPosition           { get; set; }
        double                  MinValueCycle            { get; set; }
        double                  MaxValueCycle            { get; set; }
        uint                    CountOfPoles             { get; set; }
        uint                    MinValueCountOfPoles     { get; set; }
        uint                    MaxValueCountOfPoles     { get; set; }
        double                  MaxOutputFrequency       { get; set; }
        double                  MaxValueOutputFrequency  { get; set; }
        double                  MinValueOutputFrequency  { get; set; }


        void LoadDefault(IVPMcDeviceDefinition deviceDefinition);
        /// <summary>
        /// When no axis type is passed, the calculation runs for EVPMcAxisPhysicalType.VirtualAxis.
        /// </summary>
        void CalculateValues(EVPMcAxisPhysicalType axisType = EVPMcAxisPhysicalType.VirtualAxis);
        void WriteValues(object axisRef);
        void Load(XElement dataObject);
        void Save(XElement dataObject);
    }
}
