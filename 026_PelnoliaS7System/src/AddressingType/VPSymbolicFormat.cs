/*
 * Wraps one symbolic format value with a display name and a selection flag.
 */
using Pelnolia.VPSystem.VPManagement.SettingsManagement;

namespace Pelnolia.S7System.AddressingType
{
    public class VPSymbolicFormat
    {
        public string Name { get; }

        public bool IsSelected { get; set; }

        public EVPSymbolicFormat SymbolicFormat { get; }

        public VPSymbolicFormat(EVPSymbolicFormat symbolicFormat, string name)
        {
            this.SymbolicFormat = symbolicFormat;
            // Only the constructor reads the active setting, so afterwards IsSelected changes only
            // through its own setter.
            this.IsSelected = (symbolicFormat == VPSettingsManagerProgrammingAddressingType.ActiveSymbolicFormat);
            this.Name = name;
        }
    }
}
