/*
 * Wraps one addressing type value with a display name and a selection flag.
 */
using Pelnolia.VPSystem.VPManagement.SettingsManagement;

namespace Pelnolia.S7System.AddressingType
{
    public class VPAddressingType
    {
        public string Name { get; }

        public bool IsSelected { get; set; }

        public EVPAddressingType AddressingType { get; }

        public VPAddressingType(EVPAddressingType addressingType, string name)
        {
            this.AddressingType = addressingType;
            // Only the constructor reads the active setting, so afterwards IsSelected changes only
            // through its own setter.
            this.IsSelected = (addressingType == VPSettingsManagerProgrammingAddressingType.ActiveAddressingType);
            this.Name = name;
        }
    }
}
