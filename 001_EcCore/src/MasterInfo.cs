/*
 * Holds master and bus status as public fields with no logic: slave counts, link and sync flags,
 * frame counters, and bytes per second and per cycle, each kept as Act, Min and Max. Unassigned
 * fields stay zero or false.
 */
namespace EcCore
{
    public class MasterInfo
    {
        public uint NumOfBusSlaves;
        public uint NumOfCfgSlaves;
        public uint NumOfDcSlaves;
        public bool DcInSync;
        public bool TopologyOk;
        public bool LinkConnected;
        public bool SlavesInMasterState;
        public uint NumOfTxFrames;
        public uint NumOfLostFrames;
        public uint NumOfCyclicFrames;
        public uint NumOfAcyclicFrames;
        public uint SubIndex0;
        public uint BytesPerSecondAct;
        public uint BytesPerSecondMin;
        public uint BytesPerSecondMax;
        public uint BytesPerCycleAct;
        public uint BytesPerCycleMin;
        public uint BytesPerCycleMax;
        public uint CycleTime;
    }
}
