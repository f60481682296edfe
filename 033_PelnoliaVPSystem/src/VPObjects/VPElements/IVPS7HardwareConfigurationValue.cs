/*
 * A hardware configuration value read and written as a string.
 */
namespace Pelnolia.VPSystem.VPObjects.VPElements
{
    public interface IVPS7HardwareConfigurationValue
    {
        string ValueAsString { get; set; }
    }
}
