/*
 * Builds a human-readable, German-labelled text report of a type-7001 system data block.
 * CreateInformations chains the shared base formatters for header, parameters, components and
 * trail around two sections of its own. One is a decode of the parameter stream; the other lists
 * the component infos after their count in hex. The parameter decode walks ParameterStream with a
 * single moving offset. It prints the total length, the ENI file block fields and file name, and
 * the IDs and lengths of the EtherCAT stack and application blocks, whose contents are not
 * decoded.
 */
using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.BlockCreators;
using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.Implementations;
using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.SubBlocks;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockInformations;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.BlockInformations
{
    internal static class VPInformationSdb7001
    {
        #region Methods

        public static string CreateInformations(VPS7SystemDataBlock7001 sdb)
        {
            string result = VPBaseInformationSdb.CreateHeaderInformation(sdb);
            result += System.Environment.NewLine;

            // The decoded parameter text comes between the header and the base parameter
            // information. The method returns the extended string, so its result must be assigned
            // back.
            result = CreateParameterInfo(sdb, result);

            result += System.Environment.NewLine;
            result += VPBaseInformationSdb.CreateParameterInformation(sdb);
            result += System.Environment.NewLine;

            result += string.Format("Anzahl Baugruppen: 0x{0:X}", sdb.ComponentBlock.CountOfComponentInfos);
            result += System.Environment.NewLine;

            // A null component list prints only the count line. Each present item adds its
            // extended string on its own line.
            if (sdb.ComponentBlock.ComponentInfos != null)
            {
                foreach (var item in sdb.ComponentBlock.ComponentInfos)
                {
                    result += item.ToExtendedString();
                    result += System.Environment.NewLine;
                }
            }

            result += System.Environment.NewLine;
            result += VPBaseInformationSdb.CreateComponentInformation(sdb);
            result += System.Environment.NewLine;

            result += VPBaseInformationSdb.CreateTrailInformation(sdb);

            return result;
        }

        /// <summary>
        /// Reads fixed positions of the parameter stream, so the stream must reach at least the
        /// application block's length field or indexing throws. Most reads use ++blockPos, so
        /// between fields blockPos rests on the last byte read. The first read and the reads after
        /// the file name start at blockPos itself.
        /// </summary>
        private static string CreateParameterInfo(
            VPS7SystemDataBlock7001 sdb, string result)
        {
            // Bytes 14 to 17 hold the total block length.
            var blockPos = 14;

            var data = sdb.ParameterBlock.ParameterStream;

            result += string.Format("Gesamtblocklänge: {0}",
                ByteHelper.Instance.MakeInt32Rev(
                    data[blockPos], data[++blockPos], data[++blockPos], data[++blockPos]));
            result += System.Environment.NewLine;

            #region Eni File

            result += System.Environment.NewLine;
            result += "Eni-File Block";
            result += System.Environment.NewLine;

            // The ENI block's ID, length and file count occupy bytes 18–19, 20–21 and 22–23.
            result += string.Format("Block-ID: {0}",
                ByteHelper.Instance.MakeUShortRev(data[++blockPos], data[++blockPos]));
            result += System.Environment.NewLine;

            result += string.Format("Block-Länge: {0}",
                ByteHelper.Instance.MakeUShortRev(data[++blockPos], data[++blockPos]));
            result += System.Environment.NewLine;

            result += string.Format("Anzahl Eni Files: {0}",
                ByteHelper.Instance.MakeUShortRev(data[++blockPos], data[++blockPos]));
            result += System.Environment.NewLine;

            // Skips bytes 24–25, so the next length is read from 26–27.
            blockPos = blockPos + 2;

            var length = ByteHelper.Instance.MakeUShortRev(data[++blockPos], data[++blockPos]);
            result += string.Format("Block-Länge: {0}", length);
            result += System.Environment.NewLine;

            // Skips bytes 28–29. The ENI file length follows at 30–33 and the file-name length at
            // 34–35.
            blockPos = blockPos + 2;

            result += string.Format("Eni-File Länge: {0}",
                ByteHelper.Instance.MakeInt32Rev(
                    data[++blockPos], data[++blockPos], data[++blockPos], data[++blockPos]));
            result += System.Environment.NewLine;

            length = ByteHelper.Instance.MakeUShortRev(data[++blockPos], data[++blockPos]);
            result += string.Format("File Namen Länge: {0}", length);
            result += System.Environment.NewLine;

            var dstBytes = new byte[length];
            // The name starts at byte 36 and is decoded as ASCII. A length that runs past the end
            // of the stream makes Array.Copy throw.
            System.Array.Copy(data, ++blockPos, dstBytes, 0, length);

            var stringFileName = new System.Text.ASCIIEncoding().GetString(dstBytes);
            result += string.Format("File Name: {0}", stringFileName);
            result += System.Environment.NewLine;

            blockPos = blockPos + length;

            // Advances past padding until the name length reaches a multiple of 4. A 5-byte name
            // is followed by 3 skipped bytes, so the next block starts at 36 + 5 + 3 = 44.
            // IEEERemainder can be negative (6 gives -2), but only a multiple of 4 gives zero.
            for (var cnt = length; (System.Math.IEEERemainder(cnt, 4) != 0); cnt++)
            {
                blockPos++;
            }

            #endregion

            #region Ethercat KU

            result += System.Environment.NewLine;
            result += "EtherCAT Stack Block";
            result += System.Environment.NewLine;

            // blockPos already points at the first unread byte here, so the first byte is read
            // without pre-increment.
            result += string.Format("Block-ID: {0}",
                ByteHelper.Instance.MakeUShortRev(data[blockPos], data[++blockPos]));
            result += System.Environment.NewLine;

            length = ByteHelper.Instance.MakeUShortRev(data[++blockPos], data[++blockPos]);
            result += string.Format("Block-Länge: {0}", length);
            result += System.Environment.NewLine;
            result += "...";
            result += System.Environment.NewLine;

            // Moves on by the block length without decoding its content. For example, a stack
            // block at 44 with length 100 leaves blockPos at 47 after the length field, then at
            // 146, where the application block's ID is read.
            blockPos = blockPos + length - 1;

            #endregion

            #region Ethercat Application KU

            result += System.Environment.NewLine;
            result += "EtherCAT Applikation Block";
            result += System.Environment.NewLine;

            // Only the application block's ID and length are read; nothing after them is decoded,
            // and the offset is not advanced further.
            result += string.Format("Block-ID: {0}",
                ByteHelper.Instance.MakeUShortRev(data[blockPos], data[++blockPos]));
            result += System.Environment.NewLine;

            result += string.Format("Block-Länge: {0}",
                ByteHelper.Instance.MakeUShortRev(data[++blockPos], data[++blockPos]));
            result += System.Environment.NewLine;
            result += "...";
            result += System.Environment.NewLine;
            #endregion
            return result;
        }

        #endregion
    }
}
