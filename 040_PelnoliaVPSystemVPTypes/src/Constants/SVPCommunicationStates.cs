namespace Pelnolia.VPSystem.VPTypes.Constants
{
    /// <summary>
    /// Device state values used as bit flags, so several can be combined with OR in one ushort.
    /// UNKNOWN is 0, meaning no bit is set.
    /// </summary>
    public struct SVPCommunicationStates
    {
        //! device state is unknown
        public const ushort UNKNOWN = 0x00;
        //! device state is offline
        public const ushort OFFLINE = 0x01;
        //! device state is online
        public const ushort ONLINE = 0x02;
        //! device state is stop
        public const ushort STOP = 0x04;
        //! device state is run
        public const ushort RUN = 0x08;
        //! device state is stateReading
        public const ushort STATEREADING = 0x10;
        //! device state is error
        public const ushort ERROR = 0x20;
        //! device state is ok
        public const ushort OK = 0x30;
        //! device state is userdefined
        public const ushort USERDEFINED = 0x1000;
    }
}
