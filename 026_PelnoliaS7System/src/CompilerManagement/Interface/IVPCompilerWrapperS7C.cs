/*
 * Extends the base wrapper with block operations on a connected instance: writing block text or
 * binary, line syntax checks, registering a block supplier callback, compiling and registering
 * blocks with error arrays, clearing the block cache, and mapping between lines and offsets. Every
 * member takes the handle obtained from Connect.
 */
using System.Runtime.InteropServices;
using System.Text;
using Pelnolia.S7System.CompilerManagement.Arguments;
using Pelnolia.S7System.CompilerManagement.Errors;

namespace Pelnolia.S7System.CompilerManagement.Interface
{
    public interface IVPCompilerWrapperS7C : IVPCompilerWrapper
    {
        bool WriteBlock(int instanceHandle, int blockSizeByte, string blockContent);

        /// <summary>
        /// The array is marshalled as a pointer to its first element, so its length travels
        /// separately in blockSizeByte.
        /// </summary>
        bool WriteBlockBinary(int instanceHandle, [MarshalAs(UnmanagedType.LPArray)] byte[] blockBuffer, int blockSizeByte);

        bool LineSyntaxCheckActualParameter(int instanceHandle, byte blockTyp, ushort blockNumber, byte callBlockTyp, ushort callBlockNumber, string line, StringBuilder lineReturn, out int errorReturn);

        bool LineSyntaxCheck(int instanceHandle, byte blockTyp, ushort blockNumber, string line, StringBuilder lineReturn, out int errorReturn, out bool isOperationInvalid, out bool isOperandInvalid, out int iInvalidPosInLine);

        bool SetBlockLieferant(int instanceHandle, BlockSupplierDelegate callback);

        /// <summary>
        /// The caller supplies the output buffer and error array together with their capacities,
        /// and the sizes actually used come back through the out parameters.
        /// </summary>
        bool CompileBlock(int instanceHandle, byte blockTyp, ushort blockNumber, [MarshalAs(UnmanagedType.LPArray)] byte[] blockBufferReturn, int blockBufferSizeInByte, out int blockBufferSizeReturn, VPCompilerErrorInfo[] compileErrorReturn, int compileErrorStructLen, out int errorMessagesReturnCount, bool useCache);

        bool ClearBlockCache(int instanceHandle, byte blockTyp, ushort blockNumber);

        bool RegisterBlock(int instanceHandle, byte blockTyp, ushort blockNumber, VPCompilerErrorInfo[] compileErrorReturn, int tCompileErrorStructLen, out int errorMessagesReturnCount);

        int GetLineFromOffset(int instanceHandle, byte blockType, ushort blockNumber, uint offset);

        bool CheckArrayOfTypeInitialValue(int instanceHandle, string typeDefinition, string initialValue);

        int GetAddressOfLineAbsolut(int instanceHandle, byte blockType, ushort blockNumber, int lineAbsolut, bool isCallSeq);
    }
}
