/*
 * Describes one device parameter: name, then index, sub-index, DsNumber, byte size and data type
 * as ints, plus a factor and an offset as doubles for user units.
 */
namespace Pelnolia.VPSystem.VPObjects.VPElements
{
    public interface IVPMcDeviceParameterInfoDefinitionEntry
    {
        string Name { get; set; }
        int Index { get; set; }
        int SubIndex { get; set; }
        int DsNumber { get; set; }
        int ByteSize { get; set; }
        int DataType { get; set; }
        double FactorUserUnits { get; set; }
        double OffsetUserUnits { get; set; }
    }
}
