/*
 * Common contract of the parameter, component and trail sub-blocks: a VPBinary, a length, and two
 * ways to build bytes, normal and default.
 */
using Pelnolia.S7System.S7Configuration.Language;
using Pelnolia.S7System.Interfaces;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPTypes;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    public interface IVPSDBSubBlock
    {
        VPBinary Binary { get; set; }
        int Length { get; }

        byte[] CreateBinary();
        byte[] CreateBinaryDefault();
    }
}
