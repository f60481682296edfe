/*
 * Component sub-block: a component info count, the info object and its raw stream, with extract
 * and load methods that take bytes and report success.
 */
using Pelnolia.S7System.S7Configuration.Language;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Datatype;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    public interface IVPSDBComponentBlock : IVPSDBSubBlock
    {
        ushort CountOfComponentInfos { get; set; }

        VPS7BaugruppenInfos ComponentInfos { get; set; }

        byte[] ComponentInfoStream { get; set; }

        bool ExtractBinaryStream(byte[] stream);

        bool LoadBinaryStream(byte[] stream);
    }
}
