/*
 * A pair of settable int values, Id and Entry.
 */
namespace Pelnolia.VPSystem.VPObjects.VPElements
{
    public interface IVPMcDeviceMappingInformationEntry
    {
        int Id { get; set; }
        int Entry { get; set; }
    }
}
