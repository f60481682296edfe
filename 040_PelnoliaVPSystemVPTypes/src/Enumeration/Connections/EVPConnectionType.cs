/*
 * Connection kinds with values 0 to 13; the first eight count implicitly from Unknown 0, so
 * UndefinedTcp is 7.
 */
namespace Pelnolia.VPSystem.VPTypes.Enumeration.Connections
{
    public enum EVPConnectionType
    {
        Unknown = 0,
        S7,
        IsoOnTcp,
        Tcp,
        UndefinedS7,
        OneSidedS7,
        UndefinedIsoOnTcp,
        UndefinedTcp,

        /// <summary>
        /// Explicit values carry the sequence on from 8 without a gap.
        /// </summary>
        SendReceive = 8,
        ModBusTcpMasterClient = 9,
        ModBusTcpClientSlave = 10,
        Dnp3TcpMasterServerPassive = 11,
        SrTcpMasterIedServer = 12,
        ValueItemThroughConnection = 13
    }
}
