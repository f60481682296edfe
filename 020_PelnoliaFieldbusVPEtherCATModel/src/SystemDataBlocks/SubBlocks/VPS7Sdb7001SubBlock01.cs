using System.Text;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.SubBlocks
{
    /// <summary>
    /// ENI file block of the 7001 block: block id 1, block length (without the id), file count,
    /// then the file entry (entry length, ENI length, name length, ASCII name padded with zeros to
    /// four bytes).
    /// </summary>
    internal class VPS7Sdb7001SubBlock01 : VPS7SystemDataSubBlock
    {
        public const string EniFileName = "eni.xml";

        public int EniFileLenght { get; set; }

        public override byte[] CreateBinary()
        {
            var name = new ASCIIEncoding().GetBytes(EniFileName);
            Binary = new VPBinary();
            Binary.AppendTwoBytes(1);
            Binary.AppendTwoBytes(0);
            Binary.AppendTwoBytes(1);
            Binary.AppendZeroBytes(2);
            var entryStart = Binary.Length;
            Binary.AppendTwoBytes(0);
            Binary.AppendZeroBytes(2);
            Binary.AppendFourBytes(EniFileLenght);
            Binary.AppendTwoBytes((ushort)name.Length);
            Binary.AppendBytes(name);
            Binary.AppendZeroBytes((4 - name.Length % 4) % 4);
            Binary.InsertTwoBytes(entryStart, Binary.Length - entryStart);
            Binary.InsertTwoBytes(2, Binary.Length - 2);
            return Binary.Bytes;
        }
    }
}
