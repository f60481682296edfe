/*
 * Builds a multi-line German text report for a type-7003 system data block, using the same order
 * of shared header, parameter, component and trail texts as the other block types. The parameter
 * decoding reads a fixed layout from byte 14 of the raw stream: an info block, packer options and
 * an Eni file block. The Eni payload is copied out, passed to VPXzConnectorExe.DeCompressEniFile,
 * and the result is appended as ASCII text. A single cursor pointing at the last consumed byte
 * drives every read.
 */
using System;
using Pelnolia.Fieldbus.VPEtherCAT.Packer;
using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.Implementations;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockInformations;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.BlockInformations
{
    /// <summary>
    /// Klasse zum Parsen des Parameterblocks eines Sdb 7003
    /// </summary>
    internal static class VPInformationSdb7003
    {
        /// <summary>
        /// Erstelle den String mit den Informationen
        /// </summary>
        /// <param name="sdb">Anwenderdatenblock, zu dem der Infostring zurückgegeben werden soll</param>
        /// <returns>Formatierter String</returns>
        public static string CreateInformations(VPS7SystemDataBlock7003 sdb)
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
            // When the component list is null only the count line is printed.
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
        /// Returns the text it was given with the decoded fields added, so the caller assigns the
        /// result.
        /// </summary>
        private static string CreateParameterInfo(VPS7SystemDataBlock7003 sdb, String result)
        {
            // Init variables
            byte[] param = sdb.ParameterBlock.ParameterStream;
            // Reading starts at byte 14 with no increment, so the info block covers bytes 14-37.
            // It holds block ID, block length, fragment number and fragment total as two-byte
            // values, then unpacked length, data offset, packer version and packer type as
            // four-byte values. A stream that is too short throws IndexOutOfRangeException.
            int pos = 14;

            // INFO BLOCK
            result += Environment.NewLine;
            result += "Info Block";
            result += Environment.NewLine;

            // Blockid
            result += string.Format("Block-ID: {0}", ByteHelper.Instance.MakeUShortRev(param[pos], param[++pos]));
            result += Environment.NewLine;

            // Blocklength
            result += string.Format("Block-Länge: {0}", ByteHelper.Instance.MakeUShortRev(param[++pos], param[++pos]));
            result += Environment.NewLine;

            // Fragmentnumber
            result += string.Format("Fragment Nummer: {0}", ByteHelper.Instance.MakeUShortRev(param[++pos], param[++pos]));
            result += Environment.NewLine;

            // CountOfFragments
            result += string.Format("Anzahl Fragmente gesamt: {0}", ByteHelper.Instance.MakeUShortRev(param[++pos], param[++pos]));
            result += Environment.NewLine;

            // UnpackedLength
            result += string.Format("Nutzdatenlänge entpackt: {0}", ByteHelper.Instance.MakeInt32Rev(param[++pos], param[++pos], param[++pos], param[++pos]));
            result += Environment.NewLine;

            // Offset for data
            result += string.Format("Offset Nutzdaten: {0}", ByteHelper.Instance.MakeInt32Rev(param[++pos], param[++pos], param[++pos], param[++pos]));
            // The data offset just read is only printed. The Eni data below is found by walking
            // the cursor, not through this value.
            result += Environment.NewLine;

            // Versioncode of packer
            result += string.Format("Versionsnummer Packer: {0:X}", ByteHelper.Instance.MakeInt32Rev(param[++pos], param[++pos], param[++pos], param[++pos]));
            // The packer version above is printed in hex without a 0x prefix.
            result += Environment.NewLine;

            // Pakertype
            result += string.Format("Packertype: {0}", ByteHelper.Instance.MakeInt32Rev(param[++pos], param[++pos], param[++pos], param[++pos]));
            result += Environment.NewLine;
            result += Environment.NewLine;

            // PACKER INFO
            result += "Packeroptionen";
            // The packer options are five two-byte fields at bytes 38-47.
            result += Environment.NewLine;

            // Blocklength
            result += string.Format("Block-Länge: {0}", ByteHelper.Instance.MakeUShortRev(param[++pos], param[++pos]));
            result += Environment.NewLine;

            // Algorithm
            result += string.Format("Algorithmus: {0}", ByteHelper.Instance.MakeUShortRev(param[++pos], param[++pos]));
            result += Environment.NewLine;

            // Checksum
            result += string.Format("Checksumme: {0}", ByteHelper.Instance.MakeUShortRev(param[++pos], param[++pos]));
            result += Environment.NewLine;

            // Integer suffix
            result += string.Format("Integer Suffix: {0}", ByteHelper.Instance.MakeUShortRev(param[++pos], param[++pos]));
            result += Environment.NewLine;

            // Dictionary size
            result += string.Format("Dictionary Size: {0}", ByteHelper.Instance.MakeUShortRev(param[++pos], param[++pos]));
            result += Environment.NewLine;
            result += Environment.NewLine;

            // ENI FILE INFO
            result += "Eni File Block";
            // The Eni file block starts at byte 48. Its block ID is at 48-49, its block length at
            // 50-51 and the Eni data length at 52-53.
            result += Environment.NewLine;

            // Blockid
            result += string.Format("Block-ID: {0}", ByteHelper.Instance.MakeUShortRev(param[++pos], param[++pos]));
            result += Environment.NewLine;

            // Blocklength
            result += string.Format("Block-Länge: {0}", ByteHelper.Instance.MakeUShortRev(param[++pos], param[++pos]));
            result += Environment.NewLine;

            // Eni data length
            ushort eniLength = ByteHelper.Instance.MakeUShortRev(param[++pos], param[++pos]);
            result += string.Format("Enidaten Länge: {0}", eniLength);
            result += Environment.NewLine;

            // Copy bytes
            byte[] compressedEni = new byte[eniLength];
            // After the pre-increment pos is 54, so eniLength bytes starting at byte 54 are
            // copied. Array.Copy throws ArgumentException if the stream ends earlier. pos is not
            // moved past the copied data because nothing is read after it.
            Array.Copy(param, ++pos, compressedEni, 0, eniLength);

            // Dekompress eni file
            byte[] eniData = VPXzConnectorExe.DeCompressEniFile(compressedEni);

            // Add to string
            System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
            // The decoded text starts on its own line after the length line. ASCIIEncoding
            // replaces any byte above 0x7F with '?'.
            result += encoding.GetString(eniData);

            return result;
        }
    }
}
