/*
 * Internal enums in the Block3002 namespace that classify a subnet as remote, local or unknown,
 * and name its bus type.
 */
namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks.Block3002
{
    internal enum EVPSubNetTypes
    {
        Remote,
        Local,
        Unknown,
    }

    internal enum EVPSubNetBusTypes
    {
        KbusId,
        MpiDpBusId,
        ProfibusBusId,
        UnknownBusId,
        ProfiNet,
        EthernetIndustrial,
        CP
    }
}
