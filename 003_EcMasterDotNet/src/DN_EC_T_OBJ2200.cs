namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_EC_T_OBJ2200; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// Master object 0x2200 (bus load).
    /// </summary>
    public class DN_EC_T_OBJ2200
    {
        public ushort wSubIndex0;
        public uint dwBytesPerSecondAct;
        public uint dwBytesPerSecondMin;
        public uint dwBytesPerSecondMax;
        public uint dwBytesPerCycleAct;
        public uint dwBytesPerCycleMin;
        public uint dwBytesPerCycleMax;
    }
}
