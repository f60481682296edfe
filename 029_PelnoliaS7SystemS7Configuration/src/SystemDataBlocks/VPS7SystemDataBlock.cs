using System;
using System.Xml.Linq;
using Pelnolia.S7System.Contracts.Blocks;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.S7Block;
using Pelnolia.S7System.S7Configuration.Implementations;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockComparers;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockCreators;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockInformations;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockLoaders;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockParsers;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    /// <summary>
    /// System data block as an element of the hardware configuration. Its binary form is the
    /// 36-byte header, the parameter data, the component data and the trail; VPCreatorFactory
    /// builds it, VPParserFactory reads it and VPComparerFactory compares two blocks.
    /// </summary>
    public class VPS7SystemDataBlock : S7Block.S7Block, IVPS7SystemDataBlock
    {
        public VPS7SystemDataBlock(byte blockType, ushort blockNumber, byte[] stream)
            : this(blockType, blockNumber, stream, 0, 0)
        {
        }

        public VPS7SystemDataBlock(byte blockType, ushort blockNumber, byte[] stream, int typeIdentifier, int typeCode)
            : this(null, null, null, blockType, blockNumber, typeIdentifier, typeCode)
        {
            if (stream != null)
            {
                ExtractBinaryStream(stream);
            }
        }

        public VPS7SystemDataBlock(byte blockType, ushort blockNumber, int typeIdentifier, int typeCode)
            : this(null, null, null, blockType, blockNumber, typeIdentifier, typeCode)
        {
        }

        /// <summary>
        /// The type identifier and code hold until a parsed extension header replaces them.
        /// </summary>
        public VPS7SystemDataBlock(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject, byte blockType, ushort blockNumber, int typeIdentifier, int typeCode)
            : base(owner, data, ownerProject)
        {
            SystemBlockHeader = new VPS7SystemBlockHeader
            {
                BlockType = S7BlockTypes.Cast(blockType),
                BlockNumber = blockNumber,
                IsUnlinked = 3,
                CodeVersion = 4
            };
            TypeIdentifier = typeIdentifier;
            TypeCode = typeCode;
            IsDownloadable = true;
            ParameterBlock = new VPSDBParameterBlock(this);
            ComponentBlock = new VPSDBComponentBlock(this);
            TrailBlock = new VPSDBTrailBlock(this);
            PgFormat = new VPSdbPgFormat { OwnerSdb = this };
        }

        #region IVPS7SystemDataBlock

        public bool IsInfoEnabled { get; set; }

        public bool IsDownloadable { get; set; }

        /// <summary>
        /// The block number, under which the manager and the parsers look the block up.
        /// </summary>
        public int Identifier => SystemBlockHeader.BlockNumber;

        public int TypeIdentifier { get; set; }

        public int TypeCode { get; set; }

        public IVPS7ParameterGroup this[int groupIdentifier] => ParameterBlock?[groupIdentifier];

        public string FileName => BlockName + ".sdb";

        /// <summary>
        /// Key of the block in the stored configuration: "sdb" and the number in decimal.
        /// </summary>
        public string BlockName => "sdb" + SystemBlockHeader.BlockNumber;

        public VPS7HardwareConfiguration Configuration => ItemOwner as VPS7HardwareConfiguration;

        public VPS7SystemBlockHeader SystemBlockHeader
        {
            get { return (VPS7SystemBlockHeader)base.Header; }
            set { base.Header = value; }
        }

        public new VPS7SystemBlockHeader Header => SystemBlockHeader;

        public IVPSDBParameterBlock ParameterBlock { get; set; }

        public IVPSDBComponentBlock ComponentBlock { get; set; }

        public IVPSDBTrailBlock TrailBlock { get; set; }

        public IVPSdbPgFormat PgFormat { get; set; }

        public byte Version { get; set; }

        public bool Remove { get; set; }

        public XContainer Definition { get; set; }

        /// <summary>
        /// A changed parameter makes the block and its configuration need a new compile.
        /// </summary>
        public void OnChangedParamValue(IVPS7ParameterValue parameterValue)
        {
            IsCompileRequired = true;
            Configuration?.SetAsChanged();
        }

        /// <summary>
        /// Builds the binary form into Stream, as the configuration stores it.
        /// </summary>
        public bool Save()
        {
            Stream = CreateBinaryStream();
            return Stream != null;
        }

        /// <summary>
        /// Reads the sections back from Stream, as set by SetStreams.
        /// </summary>
        public bool Load()
        {
            return Stream != null && ExtractBinaryStream(Stream);
        }

        public void SetStreams(byte[] stream)
        {
            Stream = stream;
        }

        #endregion

        #region S7Block

        public override EVPS7CompilerType CodeLanguage => EVPS7CompilerType.Sdb;

        public override IVPS7BlockType TypeOfInstance => new VPS7BlockType(SystemBlockHeader.BlockType, SystemBlockHeader.BlockNumber);

        public override byte[] CreateBinaryStream()
        {
            return VPCreatorFactory.CreateBinaryStream(this);
        }

        public override bool ExtractBinaryStream(byte[] stream)
        {
            return VPParserFactory.ExtractBinaryStream(stream, this);
        }

        /// <summary>
        /// Takes the sections in without parsing the parameter groups.
        /// </summary>
        public override bool LoadBinaryStream(byte[] stream)
        {
            if (this is VPS7SystemDataBlock0000)
            {
                return VPLoaderSdb0000.LoadBinaryStream(stream, this);
            }
            if (!VPBaseLoaderSdb.LoadBinaryStream(stream, this))
            {
                return false;
            }
            Stream = stream;
            ParameterBlock.LoadBinaryStream(stream);
            ComponentBlock.LoadBinaryStream(stream);
            TrailBlock.LoadBinaryStream(stream);
            return true;
        }

        public override bool Compare(S7Block.S7Block block)
        {
            return VPComparerFactory.CompareSystemDataBlock(this, block as IVPS7SystemDataBlock);
        }

        public override string ToExtendedString()
        {
            return VPBaseInformationSdb.CreateInformations(this);
        }

        #endregion
    }
}
