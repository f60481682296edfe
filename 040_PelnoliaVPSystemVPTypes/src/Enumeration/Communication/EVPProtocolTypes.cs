namespace Pelnolia.VPSystem.VPTypes.Enumeration.Communication
{
    /// <summary>
    /// Enumeration of all availables protocol Types
    /// </summary>
    public enum EVPProtocolTypes
    {
        /// <summary>
        /// Implicit values from VAP 0 to EtherCat 6; append new members.
        /// </summary>
        VAP,
        Mpi,
        TcpIp,
        Ftp,
        Emulator,
        Profinet,
        EtherCat,

        PN_IO = Profinet,
        S7ON_TCP = TcpIp,
        TCPIP = TcpIp,
        Tcp = TcpIp
    }
}
