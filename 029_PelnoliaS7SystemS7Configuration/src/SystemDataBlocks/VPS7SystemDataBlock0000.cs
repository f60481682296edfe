namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    using System.Linq;
    using global::Pelnolia.S7System.S7Configuration.Implementations;
    using global::Pelnolia.VPSystem.VPObjects;
    using global::Pelnolia.VPSystem.VPObjects.VPData;
    using global::Pelnolia.VPSystem.VPObjects.VPElements;
    using global::Pelnolia.VPSystem.VPObjects.VPFactories;
    using global::Pelnolia.VPSystem.VPObjects.VPProjectManagement;

    /// <summary>
    /// Class representing the data of the elementary object SDB0000 (CPU parameters). Group 4
    /// holds the local data of the priority classes, which together may not exceed the local
    /// data size parameter.
    /// </summary>
    internal class VPS7SystemDataBlock0000 : VPS7SystemDataBlock
    {
        /// <summary>
        /// Group and parameter of the local data size.
        /// </summary>
        private const int LOCAL_DATA_SIZE_GROUP = 3;
        private const int LOCAL_DATA_SIZE_PARAMETER = 1;
        private const int LOCAL_DATA_GROUP = 4;

        public VPS7SystemDataBlock0000()
            : base(11, 0, 0, BlockInfo.PackSiemensFlags)
        {
        }

        public VPS7SystemDataBlock0000(byte blockType, ushort blockNumber, byte[] stream)
            : base(blockType, blockNumber, stream, 0, BlockInfo.PackSiemensFlags)
        {
        }

        protected VPS7SystemDataBlock0000(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject) :
            base(owner, data, ownerProject, 11, 0, 0, BlockInfo.PackSiemensFlags)
        {
        }

        public byte CpuRackNumber { get; set; }

        public byte CpuSlotNumber { get; set; }

        public bool IsMpiNet { get; set; }

        public ushort MpiSubNetHiWord { get; set; }

        public ushort MpiSubNetLowWord { get; set; }

        public VPS7ParameterValue LocalDataSizeParameterValue => this[LOCAL_DATA_SIZE_GROUP]?[LOCAL_DATA_SIZE_PARAMETER]?.Value as VPS7ParameterValue;

        /// <summary>
        /// Sum of the local data of all priority classes.
        /// </summary>
        public int UsedBytesLocalData => this[LOCAL_DATA_GROUP]?.Parameters.Sum(parameter => ((VPS7ParameterValue)parameter.Value).ValueAsInt) ?? 0;

        /// <summary>
        /// Registers the Creator for this object
        /// </summary>
        public static bool RegisterCreator()
        {
            return VPElementFactory.Instance.RegisterCreator(new VPS7SystemDataBlock0000Creator());
        }

        private class VPS7SystemDataBlock0000Creator : VPElementFactoryCreator
        {
            public override VPElement Create(IVPItemOwner ownerDevice, IVPItemDataObject data, IVPProject ownerProject)
            {
                if (data != null && data.ItemClass.Value == "element" && data.ItemType.Value == "s7HardwareSDB0")
                {
                    return new VPS7SystemDataBlock0000(ownerDevice, data, ownerProject);
                }
                return null;
            }
        }
    }
}
