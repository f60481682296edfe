/*
 * A project variable identified by a Guid, carrying a name and its previous name, a data type tag,
 * an address, a comment, a size in bytes and availability settings for visualization and OPC UA.
 */
using Pelnolia.VPSystem.VPTypes.Enumeration;
namespace Pelnolia.VPSystem.VPTypes.Interfaces
{
    /// <summary>
    /// IVPObject already extends IVPGlobalEventCacheOwner, so listing it again adds no members.
    /// </summary>
    public interface IVPVariable : IVPObject, IVPGlobalEventCacheOwner
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        System.Guid Id { get; }

        string DataTypeTag { get; set; }
        string PreviousName { get; set; }
        string Comment { get; set; }
        string Name { get; set; }
        double TotalSizeInByte { get; }
        string Address { get; set; }
        bool AvailabilityVisu { get; set; }
        EVPOpcUaOpcUaAvailability AvailabilityOpcUa { get; set; }
        /// <summary>
        /// Status, the address error flag, Source and the operand text are read-only here, unlike
        /// name and address.
        /// </summary>
        EVPItemStatus Status { get; }
        bool IsAddressError { get; }
        string Source { get; }
        string OperandTypeAsString { get; }
        bool IsEmptyVariable { get; }
        string SourceContext { get; set; }
        string OpcUaNodeId { get; set; }
    }
}
