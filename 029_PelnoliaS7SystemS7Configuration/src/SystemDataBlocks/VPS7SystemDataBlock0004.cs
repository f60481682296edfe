namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    using global::Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockInformations;
    using global::Pelnolia.VPSystem.VPObjects;
    using global::Pelnolia.VPSystem.VPObjects.VPData;
    using global::Pelnolia.VPSystem.VPObjects.VPElements;
    using global::Pelnolia.VPSystem.VPObjects.VPFactories;
    using global::Pelnolia.VPSystem.VPObjects.VPProjectManagement;

    /// <summary>
    /// Class representing the data of the elementary object SDB0004
    /// </summary>
    internal class VPS7SystemDataBlock0004 : VPS7SystemDataBlock
    {
        #region Properties

        /// <summary>
        /// Gets or sets the Sdb-004 sections of this sdb
        /// </summary>
        public System.Collections.ObjectModel.Collection<VPS7Sdb4Section> S7Sdb4Sections { get; set; }

        #endregion Properties

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="VPS7SystemDataBlock0004"/> class.
        /// </summary>
        /// <param name="blockType">type identifier</param>
        /// <param name="blockNumber">number identifier</param>
        /// <param name="stream">initial data of the SDB 0004</param>
        public VPS7SystemDataBlock0004(byte blockType, ushort blockNumber, byte[] stream)
            : base(blockType, blockNumber, stream, BlockInfo.HardwareIP, BlockInfo.PackSiemensFlags)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VPS7SystemDataBlock0004"/> class.
        /// Default constructor call only by VPFactory
        /// </summary>
        /// <param name="owner">owning elementary object reference</param>
        /// <param name="data">data of the object</param>
        /// <param name="ownerProject">data of the object</param>
        protected VPS7SystemDataBlock0004(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject) :
            base(owner, data, ownerProject, 11, 4, BlockInfo.HardwareIP, BlockInfo.PackSiemensFlags)
        {
        }
        #endregion Constructor

        #region Methods
        /// <summary>
        /// Registers the Creator for this object
        /// </summary>
        /// <returns>True if Creator was registered; otherwise False</returns>
        public static bool RegisterCreator()
        {
            // Registers a new creator on every call; the factory's result is returned unchanged.
            return VPElementFactory.Instance.RegisterCreator(new VPS7SystemDataBlock0004Creator());
        }

        /// <summary>
        /// extended string
        /// </summary>
        /// <returns>ToString by converting binary stream</returns>
        public override string ToExtendedString()
        {
            // The text is built by VPInformationSdb0004; S7Sdb4Sections is never set inside this
            // class.
            return VPInformationSdb0004.CreateInformations(this);
        }

        #endregion Methods

        /// <summary>
        /// Class implements the Creator for this object
        /// </summary>
        private class VPS7SystemDataBlock0004Creator : VPElementFactoryCreator
        {
            #region Methods

            /// <summary>
            /// Create an object from the template of the specified data
            /// </summary>
            /// <param name="ownerDevice">VPElement reference for creation</param>
            /// <param name="data">data with which the new template object is created</param>
            /// <param name="ownerProject">project reference for creation</param>
            /// <returns>new created VPElement object</returns>
            public override VPElement Create(IVPItemOwner ownerDevice, IVPItemDataObject data, IVPProject ownerProject)
            {
                // A null data object yields no element instead of throwing.
                if (null == data)
                {
                    return null;
                }

                // Exact, case-sensitive match on class and type; only s7HardwareSDB4 items become
                // this block.
                if (data.ItemClass.Value == "element" && data.ItemType.Value == "s7HardwareSDB4")
                {
                    // The protected constructor fixes block type 11 and number 4 with the
                    // HardwareIP block info.
                    return new VPS7SystemDataBlock0004(ownerDevice, data, ownerProject);
                }

                // Any other item yields null.
                return null;
            }
            #endregion Methods
        }
    }
}
