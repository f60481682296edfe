namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    using System;
    using global::Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockInformations;
    using global::Pelnolia.VPSystem.VPObjects;
    using global::Pelnolia.VPSystem.VPObjects.VPData;
    using global::Pelnolia.VPSystem.VPObjects.VPFactories;
    using global::Pelnolia.VPSystem.VPObjects.VPProjectManagement;

    /// <summary>
    /// Class representing the data of the elementary object SDB0001
    /// </summary>
    internal class VPS7SystemDataBlock0001 : VPS7SystemDataBlock
    {
        #region Fields

        /// <summary>
        /// Number of racks for which rack type codes are supported
        /// </summary>
        public const byte COUNT_OF_RACK_TYPE_CODES = 4;

        /// <summary>
        /// Size in byte of one SDB-001 info block
        /// </summary>
        public const byte BYTE_SIZE_BAUGRUPPEN_INFO = 12;

        /// <summary>
        /// Storing the rack type codes
        /// </summary>
        private UInt32[] _rackTypeCodes = new UInt32[COUNT_OF_RACK_TYPE_CODES];

        /// <summary>
        /// Storing the power supply bits
        /// </summary>
        private UInt32 _powerSupplyBits = 0;

        /// <summary>
        /// Storing the rack available bits
        /// </summary>
        private UInt32 _rackBits = 0;
        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets or sets Array of RackTypeCodes
        /// </summary>
        public UInt32[] RackTypeCodes
        {
            get
            {
                // Returns the stored array itself, so callers can change its elements in place.
                return this._rackTypeCodes;
            }

            set
            {
                // Replaces the array without a length check; the initial array has
                // COUNT_OF_RACK_TYPE_CODES zero entries.
                this._rackTypeCodes = value;
            }
        }

        /// <summary>
        /// Gets or sets available rack power supplies
        /// </summary>
        public UInt32 PowerSupplyBits
        {
            get
            {
                return this._powerSupplyBits;
            }

            set
            {
                // Stored as given; no check against the number of supported racks.
                this._powerSupplyBits = value;
            }
        }

        /// <summary>
        /// Gets or sets available racks
        /// </summary>
        public UInt32 RackBits
        {
            get
            {
                return this._rackBits;
            }

            set
            {
                this._rackBits = value;
            }
        }
        #endregion Properties

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="VPS7SystemDataBlock0001"/> class.
        /// </summary>
        /// <param name="blockType">type identifier</param>
        /// <param name="blockNumber">number identifier</param>
        /// <param name="stream">initial data of the SDB 0001</param>
        public VPS7SystemDataBlock0001(byte blockType, ushort blockNumber, Byte[] stream)
            : base(blockType, blockNumber, stream, BlockInfo.HardwareIdentification, BlockInfo.PackSiemensFlags)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VPS7SystemDataBlock0001"/> class.
        /// Default constructor call only by VPFactory
        /// </summary>
        /// <param name="owner">owning elementary object reference</param>
        /// <param name="data">data of the object</param>
        /// <param name="ownerProject">data of the object</param>
        protected VPS7SystemDataBlock0001(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject) :
            base(owner, data, ownerProject, 11, 1, BlockInfo.HardwareIdentification, BlockInfo.PackSiemensFlags)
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
            return VPElementFactory.Instance.RegisterCreator(new VPS7SystemDataBlock0001Creator());
        }

        /// <summary>
        /// extended string
        /// </summary>
        /// <returns>ToString by converting binary stream</returns>
        public override string ToExtendedString()
        {
            // The text is built by VPInformationSdb0001 from this block's data.
            return VPInformationSdb0001.CreateInformations(this);
        }
        #endregion Methods

        /// <summary>
        /// Class implements the Creator for this object
        /// </summary>
        private class VPS7SystemDataBlock0001Creator : VPElementFactoryCreator
        {
            #region Methods

            /// <summary>
            /// Create an object from the template of the specified data
            /// </summary>
            /// <param name="ownerDevice">VPElement reference for creation</param>
            /// <param name="data">data with which the new template object is created</param>
            /// <param name="ownerProject">project reference for creation</param>
            /// <returns>new created VPElement object</returns>
            public override VPSystem.VPObjects.VPElements.VPElement Create(IVPItemOwner ownerDevice, IVPItemDataObject data, IVPProject ownerProject)
            {
                // A null data object yields no element instead of throwing.
                if (null == data)
                {
                    return null;
                }

                // Both values must match exactly (ordinal, case-sensitive); any other item yields
                // null.
                if (data.ItemClass.Value == "element" && data.ItemType.Value == "s7HardwareSDB1")
                {
                    // The protected constructor fixes block type 11 and number 1 with the
                    // HardwareIdentification block info.
                    return new VPS7SystemDataBlock0001(ownerDevice, data, ownerProject);
                }

                return null;
            }
            #endregion Methods
        }
    }
}
