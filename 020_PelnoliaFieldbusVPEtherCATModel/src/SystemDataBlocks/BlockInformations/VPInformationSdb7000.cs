/*
 * Builds a multi-line German text report for a type-7000 system data block. It appends, in order,
 * the shared header, a decoding of the raw parameter stream, and the shared parameter, component
 * and trail texts. CreateParameterInfo reads fixed fields from byte 14 onward. It then passes one
 * cursor by ref to ParseSektion for the slave, master and Eni sections in turn, so each section
 * starts where the previous one stopped. The cursor always points at the last byte consumed, which
 * is why every read after the first pre-increments it.
 */
using System;
using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.Implementations;
using Pelnolia.S7System;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockInformations;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.BlockInformations
{
    /// <summary>
    /// Klasse zum Parsen des Parameterblocks eines Sdb 7000
    /// </summary>
    internal static class VPInformationSdb7000
    {
        /// <summary>
        /// Erstelle den String mit den Informationen
        /// </summary>
        /// <param name="sdb">Anwenderdatenblock, zu dem der Infostring zurückgegeben werden soll</param>
        /// <returns>Formatierter String</returns>
        public static string CreateInformations(VPS7SystemDataBlock7000 sdb)
        {
            // Create base informations
            String result = VPBaseInformationSdb.CreateHeaderInformation(sdb);
            result += Environment.NewLine;

            // Create Parameter Informations
            result = CreateParameterInfo(sdb, result);
            result += Environment.NewLine;

            // Base Parameter Informations
            result += VPBaseInformationSdb.CreateParameterInformation(sdb);
            result += Environment.NewLine;

            // Create component block infos
            result += string.Format("Anzahl Baugruppen: 0x{0:X}", sdb.ComponentBlock.CountOfComponentInfos);
            result += Environment.NewLine;
            // When the component list is null only the count line is printed. An empty list adds
            // nothing beyond the blank line that follows the loop.
            if (null != sdb.ComponentBlock.ComponentInfos)
            {
                foreach (var item in sdb.ComponentBlock.ComponentInfos)
                {
                    // Niceformat for component block
                    result += item.ToExtendedString();
                    result += Environment.NewLine;
                }
            }
            result += Environment.NewLine;

            // Create component information
            result += VPBaseInformationSdb.CreateComponentInformation(sdb);
            result += Environment.NewLine;

            // Create trail informations
            result += VPBaseInformationSdb.CreateTrailInformation(sdb);

            return result;
        }


        /// <summary>
        /// Returns the text it was given with the decoded fields added, not just the new part, so
        /// the caller assigns the result instead of appending it.
        /// </summary>
        private static string CreateParameterInfo(VPS7SystemDataBlock7000 sdb, String result)
        {
            // Init variables
            byte[] param = sdb.ParameterBlock.ParameterStream;
            // The first read uses param[pos] without incrementing, so the section count comes from
            // bytes 14-15 and the IO system from 16-17. The four section offsets come from 18-25,
            // leaving pos at 25. Arguments are evaluated left to right, so each pair yields
            // consecutive bytes. A stream that is too short throws IndexOutOfRangeException.
            int pos = 14;

            // Sections
            result += string.Format("Anzahl der Sektionen: {0}", ByteHelper.Instance.MakeUShortRev(param[pos], param[++pos]));
            result += Environment.NewLine;

            // IO System
            result += string.Format("Nummer IO System: {0}", ByteHelper.Instance.MakeUShortRev(param[++pos], param[++pos]));
            result += Environment.NewLine;

            // Slave-Master-Eni-IOMapping Sektion
            result += string.Format("Offset Slave Sektion: {0}", ByteHelper.Instance.MakeUShortRev(param[++pos], param[++pos]));
            // These offsets are only printed. The sections below are read one after another from
            // the cursor, not located through these values.
            result += Environment.NewLine;
            result += string.Format("Offset Master Sektion: {0}", ByteHelper.Instance.MakeUShortRev(param[++pos], param[++pos]));
            result += Environment.NewLine;
            result += string.Format("Offset Eni Sektion: {0}", ByteHelper.Instance.MakeUShortRev(param[++pos], param[++pos]));
            result += Environment.NewLine;
            result += string.Format("Offset IO Mapping Sektion: {0}", ByteHelper.Instance.MakeUShortRev(param[++pos], param[++pos]));
            result += Environment.NewLine;
            result += Environment.NewLine;

            // Slave Sektion
            result += "Slave Sektion";
            result += Environment.NewLine;
            // pos is 25 here, so the slave section's block count is read from bytes 26-27. Only
            // this call passes true, which adds the slave list to each block and drops the two
            // trailing bytes.
            result = ParseSektion(result, param, ref pos, true);

            result += Environment.NewLine;
            result += "Master Sektion";
            result += Environment.NewLine;
            result = ParseSektion(result, param, ref pos);

            result += Environment.NewLine;
            result += "Eni Sektion";
            result += Environment.NewLine;
            result = ParseSektion(result, param, ref pos);

            return result;
        }

        /// <summary>
        /// Prints the block count and block length, then one entry per block, advancing pos by ref
        /// past everything it reads. Each block starts with four two-byte fields, optionally
        /// followed by a slave count and four-byte slave numbers, then a timestamp. For example, a
        /// slave block with two slaves spans 8 + 2 + 8 + 6 = 24 bytes, while a master or Eni block
        /// spans 8 + 6 + 2 = 16 bytes.
        /// </summary>
        private static string ParseSektion(string result, byte[] param, ref int pos, bool isSlaveSektion = false)
        {
            // Blockanzahl
            ushort blockCount = ByteHelper.Instance.MakeUShortRev(param[++pos], param[++pos]);
            result += string.Format("Anzahl der Blöcke: {0}", blockCount);
            result += Environment.NewLine;

            // Blocklänge
            result += string.Format("Blocklänge: {0}", ByteHelper.Instance.MakeUShortRev(param[++pos], param[++pos]));
            result += Environment.NewLine;

            // A block count of zero prints only the two lines above and leaves pos on the last
            // byte of the block length.
            for (int i = 0; i < blockCount; i++)
            {
                // Blockinformation
                result += string.Format("Längenangabe dieser Blockinformation: {0}", ByteHelper.Instance.MakeUShortRev(param[++pos], param[++pos]));
                result += Environment.NewLine;
                result += string.Format("SDB Nummer: {0}", ByteHelper.Instance.MakeUShortRev(param[++pos], param[++pos]));
                result += Environment.NewLine;
                result += string.Format("Verwendungsort: {0}", ByteHelper.Instance.MakeUShortRev(param[++pos], param[++pos]));
                result += Environment.NewLine;
                result += string.Format("Übertragungsreihenfolge: {0}", ByteHelper.Instance.MakeUShortRev(param[++pos], param[++pos]));
                result += Environment.NewLine;

                // Slavenummern einlesen: Nur für Slave Sektion Relevant
                if (isSlaveSektion)
                {
                    ushort countOfSlaves = ByteHelper.Instance.MakeUShortRev(param[++pos], param[++pos]);
                    result += string.Format("Anzahl der Slaves: {0}", countOfSlaves);
                    result += Environment.NewLine;

                    for (int j = 0; j < countOfSlaves; j++)
                    {
                        // Each slave number takes four bytes, so a count of 3 moves pos forward by
                        // 12.
                        int slaveNumber = ByteHelper.Instance.MakeInt32Rev(param[++pos], param[++pos], param[++pos], param[++pos]);
                        result += string.Format("Slave Nummer: {0}", slaveNumber);
                        result += Environment.NewLine;
                    }
                }

                // TimeStamp
                S7TimeStamp t = new S7TimeStamp();
                // Parse starts at the byte after the last one consumed. Adding 5 then leaves pos
                // on the sixth timestamp byte, which keeps the last-consumed convention.
                t.Parse(param, ++pos);
                pos += 5;
                result += string.Format("Zeitstempel: {0}", t.ToExtendedString());
                result += Environment.NewLine;

                // Datenblock 2 Bytes immer dbl1 dbh1 dbl2 dbh2 (high-low)
                if (!isSlaveSektion)
                {
                    // Master and Eni blocks have two more bytes after the timestamp that are
                    // skipped without being printed. Slave blocks end at the timestamp.
                    pos += 2;
                }
            }

            return result;
        }
    }
}
