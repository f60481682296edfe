/*
 * Trail sub-block: raw trail bytes, a version number and a settable WithStep7String flag. Its
 * methods create, extract and load its binary stream, the latter two reporting success.
 */
using Pelnolia.S7System.S7Configuration.Language;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Datatype;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    public interface IVPSDBTrailBlock : IVPSDBSubBlock
    {
        byte[] TrailStream { get; set; }

        int Version { get; set; }

        bool WithStep7String { get; set; }

        byte[] CreateBinaryStream();

        bool ExtractBinaryStream(byte[] stream);

        bool LoadBinaryStream(byte[] stream);
    }
}
