/*
 * Declares a rack slot placeholder that holds one device with its order number, input, output and
 * diagnostic address strings, two start-address strings and a comment. UpdateAddresses asks the
 * implementation to recompute these addresses.
 */
using Pelnolia.VPSystem.VPObjects.VPModuls;

namespace Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hardware
{
    public interface IVPDeviceRackItem : IVPComponentPlaceholder
    {
        string Caption { get; }
        string OrderNumber { get; set; }
        string OutputAdress { get; set; }
        string InputAdress { get; set; }
        string DiagnosticAddress { get; set; }
        string VirtuellDprOutputStartAddress { get; set; }
        string VirtuellDprInputStartAddress { get; set; }
        string Comment { get; set; }
        IVPDevice Device { get; set; }

        void UpdateAddresses();
    }
}
