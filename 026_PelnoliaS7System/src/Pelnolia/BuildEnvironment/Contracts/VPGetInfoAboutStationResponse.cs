namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// Name, symbol table, memory sizes and block counts of one station.
    /// </summary>
    public class VPGetInfoAboutStationResponse
    {
        public bool Success { get; set; }
        public string Name { get; set; }
        public string SymbolicTable { get; set; }
        /// <summary>
        /// The memory sizes and block counts carry no unit or check here, and each stays 0 unless
        /// the sender sets it.
        /// </summary>
        public int TotalSizeLoadMemory { get; set; }
        public int TotalSizeRam { get; set; }
        public int CountOB { get; set; }
        public int CountFB { get; set; }
        public int CountFC { get; set; }
        public int CountDB { get; set; }
        public int CountSFC { get; set; }
        public int CountSFB { get; set; }
        public int CountUDT { get; set; }
    }
}
