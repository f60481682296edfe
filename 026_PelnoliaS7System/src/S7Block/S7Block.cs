using System.Linq;
using System.Text;
using Pelnolia.S7System.Consistency;
using Pelnolia.S7System.Contracts.Blocks;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Extension.Element;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Variable;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.S7System.S7Block
{
    /// <summary>
    /// A block of the S7 program as an element of the project tree: the binary form (header
    /// followed by the block body), its compile and download state and its consistency member.
    /// Code units and system data blocks derive from it and give their language and type.
    /// </summary>
    public abstract class S7Block : VPElement, IVPS7Block
    {
        private IVPS7Project _projectOwner;
        private IVPConsistencyProvider _consistencyProvider;
        private VPS7SimpleSymbolVariable _symbolVariable;

        protected S7Block(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
            Header = new S7BlockHeader();
            Body = new byte[0];
        }

        protected S7Block(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject, byte[] stream)
            : this(owner, data, ownerProject)
        {
            ExtractBinaryStream(stream);
        }

        #region binary form

        public S7BlockHeader Header { get; protected set; }

        /// <summary>
        /// The bytes that follow the header.
        /// </summary>
        public byte[] Body { get; set; }

        /// <summary>
        /// The binary content as loaded or compiled.
        /// </summary>
        public byte[] Stream { get; set; }

        public long FileLength => Stream?.Length ?? CreateBinaryStream().Length;

        public VPSdbCompareInformation SdbCompareInformation { get; set; } = new VPSdbCompareInformation();

        public virtual byte[] CreateBinaryStream()
        {
            return Header.CreateBinaryStream().Concat(Body ?? new byte[0]).ToArray();
        }

        /// <summary>
        /// Reads the header; everything after the header length is the body.
        /// </summary>
        public virtual bool ExtractBinaryStream(byte[] stream)
        {
            if (!Header.ExtractBinaryStream(stream))
            {
                return false;
            }
            var headerLength = Header.Binary?.Length ?? S7BlockHeader.HEADERLENGHT;
            Body = stream.Skip(headerLength).ToArray();
            Stream = stream;
            return true;
        }

        public virtual bool LoadBinaryStream(byte[] stream)
        {
            return ExtractBinaryStream(stream);
        }

        /// <summary>
        /// True when header and body equal those of the other block; the differences go to SdbCompareInformation.
        /// </summary>
        public virtual bool Compare(S7Block block)
        {
            if (block == null)
            {
                return false;
            }
            var sameHeader = Header.Compare(block.Header, this);
            var sameBody = GeneralFunctions.CompareByteArrays(Body, block.Body) != -1;
            SdbCompareInformation.IsFileSizeDifferent = (Body?.Length ?? 0) != (block.Body?.Length ?? 0);
            return sameHeader && sameBody;
        }

        #endregion

        #region compile and download state

        public VPItem CompilerOwner { get; set; }

        public abstract EVPS7CompilerType CodeLanguage { get; }

        public abstract IVPS7BlockType TypeOfInstance { get; }

        public bool IsCompileRequired { get; set; }

        public bool HasCompileError { get; set; }

        public bool HasCompileWarning { get; set; }

        /// <summary>
        /// Set by SetBlockChanged for offline blocks.
        /// </summary>
        public bool IsChanged { get; set; }

        /// <summary>
        /// True for a block read from the device.
        /// </summary>
        public bool IsOnline { get; protected set; }

        public bool IsSelectedForDownload { get; set; }

        /// <summary>
        /// Only offline blocks without compile error can be downloaded.
        /// </summary>
        public virtual bool IsSelectableForDownload => !IsOnline && !HasCompileError;

        public StringBuilder AsciiStream { get; } = new StringBuilder();

        public bool NeedToCreateAsciiStream { get; set; }

        public virtual string ToExtendedString()
        {
            return $"{S7BlockTypes.Parse(Header.BlockType)}{Header.BlockNumber} ({Name})";
        }

        #endregion

        #region consistency member

        public string MemberName => Name;

        public EVPBlockTypes BlockType => Header.BlockType;

        public ushort BlockNumber => Header.BlockNumber;

        public IVPItemUIInfo ItemInfo => ItemUI?.ItemInfo;

        public IVPConsistencyProvider ConsistencyProvider =>
            _consistencyProvider ?? (_consistencyProvider = new VPS7ConsistencyProvider(this, ProjectOwner as IVPConsistencyEngineContext));

        public bool HasError { get; set; }

        public bool HasWarning { get; set; }

        public bool IsFriendlyCall { get; set; }

        /// <summary>
        /// The symbol of the block (name and block address) as the symbol checks see it.
        /// </summary>
        public VPS7SimpleSymbolVariable SymbolVariable =>
            _symbolVariable ?? (_symbolVariable = new VPS7SimpleSymbolVariable(() => ProjectOwner, () => this, () => this)
            {
                Name = Name,
                Address = $"{S7BlockTypes.Parse(Header.BlockType)}{Header.BlockNumber}"
            });

        #endregion

        #region project owner

        public IVPS7Project ProjectOwner => _projectOwner ?? (_projectOwner = this.GetS7Project());

        public void ResetS7Project() => _projectOwner = null;

        #endregion
    }
}
