using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.Contracts.Variables
{
    /// <summary>
    /// The S7 properties of a variable beside name, address and data type.
    /// </summary>
    public interface IVPS7VariableProperties : IVPVariable
    {
        string GroupName { get; set; }

        IVPS7AddressInfo AddressInfo { get; }

        bool IsRemoveable { get; set; }

        string PreviousAddress { get; set; }

        int Sequence { get; set; }

        /// <summary>
        /// The status, writable here; it hides the read-only status of IVPVariable.
        /// </summary>
        new EVPItemStatus Status { get; set; }
    }
}
