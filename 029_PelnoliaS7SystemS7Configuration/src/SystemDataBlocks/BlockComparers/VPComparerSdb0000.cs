/*
 * Adds a detailed component-data breakdown for type 0 blocks on top of the generic comparison.
 * After the base comparison flags the component data as different, CompareComponentInfo reports
 * which fixed-size byte ranges differ. Lengths are compared first; ranges are only inspected when
 * both component streams have the same length.
 */
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockComparers;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockComparers
{
    internal static class VPComparerSdb0000
    {
        /// <summary>
        /// The base comparison must run first, because it creates the compare information and sets
        /// IsComponentDataDifferent that is checked below.
        /// </summary>
        internal static bool Compare(VPS7SystemDataBlock0000 sourceBlock, IVPS7SystemDataBlock compareBlock)
        {
            var success = VPBaseComparerSdb.Compare(sourceBlock, compareBlock);
            var sdb0 = compareBlock as VPS7SystemDataBlock0000;
            if (sdb0 != null && sourceBlock.SdbCompareInformation.IsComponentDataDifferent)
            {
                success = false;
                CompareComponentInfo(sourceBlock, sdb0);
            }

            return success;
        }

        #region Vergleiche komplexe Parameter

        /// <summary>
        /// When the lengths match, five ranges are checked in turn, 12, 14, 12, 12 and 12 bytes
        /// long. That is offsets 0, 12, 26, 38 and 50, covering 62 bytes in total. Both streams
        /// must be at least 62 bytes long, otherwise Array.Copy throws.
        /// </summary>
        private static void CompareComponentInfo(IVPS7SystemDataBlock sourceBlock, IVPS7SystemDataBlock sdb0)
        {
            sourceBlock.SdbCompareInformation.CompareMessageBuilder.AppendFormat("Unterschiedliche Baugruppen Daten! {0}", System.Environment.NewLine);
            if (sourceBlock.ComponentBlock.ComponentInfoStream.Length == sdb0.ComponentBlock.ComponentInfoStream.Length)
            {
                sourceBlock.SdbCompareInformation.CompareMessageBuilder.AppendLine("Länge gleich.");
                var idx = 0;
                var len = 12;
                if (CompareSubBinaries(sourceBlock, sdb0, len, idx) == -1)
                {
                    sourceBlock.SdbCompareInformation.CompareMessageBuilder.AppendLine("1.Konstante (12 Bytes) ungleich.");
                }
                idx += 12;
                len = 14;
                if (CompareSubBinaries(sourceBlock, sdb0, len, idx) == -1)
                {
                    sourceBlock.SdbCompareInformation.CompareMessageBuilder.AppendLine("2.Konstante (14 Bytes) ungleich.");
                }
                idx += 14;
                len = 12;
                if (CompareSubBinaries(sourceBlock, sdb0, len, idx) == -1)
                {
                    sourceBlock.SdbCompareInformation.CompareMessageBuilder.AppendLine("3.Konstante (12 Bytes) ungleich.");
                }
                // len is still 12 here, and it is reused for the CPU and MPI ranges.
                idx += 12;
                if (CompareSubBinaries(sourceBlock, sdb0, len, idx) == -1)
                {
                    sourceBlock.SdbCompareInformation.CompareMessageBuilder.AppendLine("CPU Daten (12 Bytes) ungleich.");
                }
                idx += 12;
                if (CompareSubBinaries(sourceBlock, sdb0, len, idx) == -1)
                {
                    sourceBlock.SdbCompareInformation.CompareMessageBuilder.AppendLine("MPI Daten (12 Bytes) ungleich.");
                }
            }
            else sourceBlock.SdbCompareInformation.CompareMessageBuilder.AppendLine("Länge ungleich.");
        }

        /// <summary>
        /// Copies length bytes starting at pos from both component streams into new arrays and
        /// compares those slices with CompareByteArrays.
        /// </summary>
        private static int CompareSubBinaries(IVPS7SystemDataBlock sourceBlock, IVPS7SystemDataBlock sdb0, int lenght, int pos)
        {
            var sector1 = new byte[lenght];
            var sector2 = new byte[lenght];
            System.Array.Copy(sourceBlock.ComponentBlock.ComponentInfoStream, pos, sector1, 0, lenght);
            System.Array.Copy(sdb0.ComponentBlock.ComponentInfoStream, pos, sector2, 0, lenght);

            return GeneralFunctions.CompareByteArrays(sector1, sector2);
        }

        #endregion
    }
}
