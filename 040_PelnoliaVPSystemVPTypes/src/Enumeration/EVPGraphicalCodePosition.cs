/*
 * Regions of a graphical code element, numbered implicitly from Unknown 0 up to DisplayName 5.
 */
namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    public enum EVPGraphicalCodePosition
    {
        Unknown,
        Box,
        Connector,
        Caption,
        PresetValue,

        DisplayName
    }
}
