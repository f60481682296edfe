using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.XPath;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Configuration.Implementations;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    /// <summary>
    /// Parameter section of a system data block: the bytes after the 36-byte header, made of
    /// groups that each start with their length and group identifier.
    /// </summary>
    internal class VPSDBParameterBlock : VPS7SystemDataSubBlock, IVPSDBParameterBlock
    {
        private Collection<IVPS7ParameterGroup> _parameterGroups;

        public VPSDBParameterBlock(IVPS7SystemDataBlock owner)
        {
            Owner = owner;
        }

        /// <summary>
        /// Without groups read from a stream, the groups of the owner's definition are built.
        /// </summary>
        public Collection<IVPS7ParameterGroup> ParameterGroups
        {
            get
            {
                if (_parameterGroups == null && Owner?.Definition != null)
                {
                    _parameterGroups = new VPS7BlockParameterGroups();
                    foreach (var definition in Owner.Definition.XPathSelectElements("parametergroups/parametergroup"))
                    {
                        _parameterGroups.Add(new VPS7ParameterGroup(Owner, definition));
                    }
                }
                return _parameterGroups ?? (_parameterGroups = new VPS7BlockParameterGroups());
            }
            set { _parameterGroups = value; }
        }

        public IVPS7ParameterGroup this[int groupIdentifier] => ParameterGroups.FirstOrDefault(group => group.GroupIdentifier == groupIdentifier);

        public byte[] ParameterStream { get; set; }

        public ushort CountOfModules { get; set; }

        public VPS7ModuleAdressInfos ModulAdressInfos { get; set; }

        public VPS7SdbExtensionComponentHeader ExtensionComponentHeader { get; set; }

        /// <summary>
        /// The groups one after the other; the result is also the new ParameterStream.
        /// </summary>
        public byte[] CreateBinaryStream()
        {
            var binary = new VPBinary();
            foreach (var group in ParameterGroups.Where(group => !group.IgnoreGroup))
            {
                binary.AppendBytes(group.CreateStream());
            }
            ParameterStream = binary.Bytes;
            return ParameterStream;
        }

        public override byte[] CreateBinary()
        {
            Binary = new VPBinary();
            Binary.AppendBytes(CreateBinaryStream());
            return Binary.Bytes;
        }

        /// <summary>
        /// Copies the section and reads the extension header and the groups from it.
        /// </summary>
        public bool ExtractBinaryStream(byte[] stream)
        {
            if (!LoadBinaryStream(stream))
            {
                return false;
            }
            var offset = 0;
            var extensionHeader = new VPS7SdbExtensionComponentHeader();
            ExtensionComponentHeader = extensionHeader.ExtractBinaryStream(ParameterStream, ref offset) ? extensionHeader : null;
            if (ExtensionComponentHeader != null)
            {
                return true;
            }
            _parameterGroups = new VPS7BlockParameterGroups();
            var pos = 0;
            while (pos < ParameterStream.Length - VPS7ParameterGroup.PARAMETEROFFSET)
            {
                var group = new VPS7ParameterGroup(Owner) { ParameterStartIndex = VPS7ParameterGroup.PARAMETEROFFSET };
                if (!group.ExtractStream(ParameterStream, pos) || group.ByteLenght == 0)
                {
                    break;
                }
                _parameterGroups.Add(group);
                pos += group.ByteLenght;
            }
            return true;
        }

        /// <summary>
        /// Copies the section only. Blocks with the station header (0x0700) start 42 bytes later.
        /// </summary>
        public bool LoadBinaryStream(byte[] stream)
        {
            var header = Owner?.SystemBlockHeader;
            if (stream == null || header == null)
            {
                return false;
            }
            var start = S7Block.S7BlockHeader.HEADERLENGHT;
            if (Owner.Header.Identifier == S7Block.S7BlockHeader.HEADERIDENTIFIER_PLUS)
            {
                start += S7Block.S7BlockHeader.HEADERLENGHT_PLUS;
            }
            if (stream.Length < start + header.ByteLenghtParameterData)
            {
                return false;
            }
            ParameterStream = new byte[header.ByteLenghtParameterData];
            Array.Copy(stream, start, ParameterStream, 0, ParameterStream.Length);
            return true;
        }
    }
}
