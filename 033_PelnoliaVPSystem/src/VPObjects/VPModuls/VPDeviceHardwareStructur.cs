/*
 * Holds a device's maximum and current count of component structures, the current count starting
 * at one.
 */
namespace Pelnolia.VPSystem.VPObjects.VPModuls
{
    public class VPDeviceHardwareStructur : VPObject
    {
        public int MaxCountOfComponentStructurs { get; set; }
        public int CountOfComponentStructurs { get; set; } = 1;
    }
}
