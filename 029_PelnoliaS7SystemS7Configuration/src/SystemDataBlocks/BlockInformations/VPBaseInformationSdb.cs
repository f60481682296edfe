/*
 * Builds a readable text dump of a system data block by joining four sections: header, parameter
 * block, component block and trail block. Each section method reads one part of the block through
 * the interface, skips parts that are null or empty, and joins its lines with Environment.NewLine.
 * CreateStreamString renders byte sequences as hex, and the parameter, component and trail
 * sections all use it. The type-specific dumps in the other classes call the section methods one
 * by one and put their own fields between them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.S7System.S7Configuration.Data;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockInformations
{
    public static class VPBaseInformationSdb
    {
        /// <summary>
        /// Die Informationen für den SDB mit Header werden in einem string zusammengesetzt.
        /// </summary>
        /// <returns>
        /// Ausgabe mit Header
        /// </returns>
        public static string CreateInformations(IVPS7SystemDataBlock sdb)
        {
            // The sections are joined directly, with no separator between them. The component and
            // trail sections each begin with their own line break, so a missing component or trail
            // block still adds an empty line.
            return CreateHeaderInformation(sdb) +
                CreateParameterInformation(sdb) +
                CreateComponentInformation(sdb) +
                CreateTrailInformation(sdb);
        }

        /// <summary>
        /// Die Informationen für den Header werden in einem string zusammengesetzt.
        /// </summary>
        /// <returns>
        /// Ausgabe des Headers
        /// </returns>
        public static string CreateHeaderInformation(IVPS7SystemDataBlock sdb)
        {
            var returnString = string.Empty;
            // Without a header this section adds nothing, not even a blank line.
            if (sdb.Header != null)
            {
                returnString = sdb.Header.ToExtendedString();
                returnString += Environment.NewLine;
            }
            return returnString;
        }

        /// <summary>
        /// Die Informationen für den PSDB werden in einem string zusammengesetzt.
        /// </summary>
        /// <returns>
        /// Ausgabe des PSDB mit ohne Header
        /// </returns>
        public static string CreateParameterInformation(IVPS7SystemDataBlock sdb)
        {
            var pb = sdb.ParameterBlock;
            var returnString = string.Empty;
            if (pb != null)
            {
                // The group count line is written only when there is at least one group, and a
                // blank line comes before each group's text.
                if (pb.ParameterGroups != null && pb.ParameterGroups.Count > 0)
                {
                    returnString += string.Format("Parametergruppen Anzahl: {0}", pb.ParameterGroups.Count);
                    returnString += Environment.NewLine;
                    foreach (var pg in pb.ParameterGroups)
                    {
                        returnString += Environment.NewLine;
                        returnString += pg.ToExtendedString();
                    }
                }
                // The printed module number comes from CountOfModules, while the loop writes one
                // line for every entry in ModulAdressInfos.
                if (pb.ModulAdressInfos != null && pb.CountOfModules > 0)
                {
                    returnString += Environment.NewLine;
                    returnString += string.Format("Anzahl Module: {0}", pb.CountOfModules);
                    returnString += Environment.NewLine;
                    foreach (var m in pb.ModulAdressInfos)
                    {
                        returnString += m.ToExtendedString();
                        returnString += Environment.NewLine;
                    }
                }
                // The raw parameter bytes come last, under their own label, in rows of 8 bytes.
                if (pb.ParameterStream != null && pb.ParameterStream.Length > 0)
                {
                    returnString += Environment.NewLine;
                    returnString += "Parameterstream:";
                    returnString += Environment.NewLine;
                    returnString += CreateStreamString(pb.ParameterStream);
                    returnString += Environment.NewLine;
                }
            }
            return returnString;
        }

        /// <summary>
        /// Die Informationen für den CSDB werden in einem string zusammengesetzt.
        /// </summary>
        /// <returns>
        /// Ausgabe des CSDB mit ohne Header
        /// </returns>
        public static string CreateComponentInformation(IVPS7SystemDataBlock sdb)
        {
            var cb = sdb.ComponentBlock;
            // The result starts with a line break even when cb is null, so this section is never
            // an empty string.
            var returnString = Environment.NewLine;
            if (cb != null)
            {
                if (cb.ComponentInfos != null && cb.CountOfComponentInfos > 0)
                {
                    // The count is written in hex without padding, so 26 components appear as
                    // "0x1A". The module count above is written in decimal.
                    returnString += string.Format("Anzahl Baugruppen: 0x{0:X}", cb.CountOfComponentInfos);
                    returnString += Environment.NewLine;
                    foreach (var component in cb.ComponentInfos)
                    {
                        returnString += component.ToExtendedString();
                        returnString += Environment.NewLine;
                    }
                }
                if (cb.ComponentInfoStream != null && cb.ComponentInfoStream.Length > 0)
                {
                    returnString += Environment.NewLine;
                    returnString += "Baugruppenstream:";
                    returnString += Environment.NewLine;
                    // No line break follows the component stream, so the next section's leading
                    // break ends its last row.
                    returnString += CreateStreamString(cb.ComponentInfoStream);
                }
            }
            return returnString;
        }

        /// <summary>
        /// Die Informationen für den Trailblock werden in einem string zusammengesetzt.
        /// </summary>
        /// <returns>
        /// Ausgabe des Trailblocks ohne Header
        /// </returns>
        public static string CreateTrailInformation(IVPS7SystemDataBlock sdb)
        {
            var tb = sdb.TrailBlock;
            var returnString = Environment.NewLine;
            // Only a trail block with at least one stream byte produces more than the leading line
            // break.
            if (tb != null && tb.TrailStream != null && tb.TrailStream.Length > 0)
            {
                // The cast gives access to CopyInfo, Version, VersionInfo and VersionInfoStream,
                // which are read from the concrete trail block type.
                var obj = tb as VPSDBTrailBlock;
                returnString += Environment.NewLine;
                returnString += "Trailstream:";
                returnString += Environment.NewLine;
                returnString += string.Format("CopyInfo: {0}", obj.CopyInfo) + Environment.NewLine;
                returnString += string.Format("Version: {0}", obj.Version) + Environment.NewLine;
                returnString += string.Format("VersionInfo: {0}", obj.VersionInfo) + Environment.NewLine;
                // oneLine keeps all version info bytes on the same line as their label.
                returnString += string.Format("VersionInfoStream: {0}", CreateStreamString(obj.VersionInfoStream, oneLine:true)) + Environment.NewLine;
                returnString += Environment.NewLine;
                // The full trail stream follows after a blank line, in rows of 8 bytes.
                returnString += CreateStreamString(obj.TrailStream);
            }
            return returnString;
        }

        /// <summary>
        /// Die Bytes im stream werden in einem String zusammengesetzt.
        /// </summary>
        /// <param name="stream">
        /// Stream der in einen String gewandelt wird
        /// </param>
        /// <returns>
        /// Ausgabestring mit Umbrüchen nach 8 Bytes
        /// </returns>
        public static string CreateStreamString(IEnumerable<byte> stream, bool oneLine = false)
        {
            // A null stream gives an empty string, and an empty stream also ends up empty because
            // the loop never runs.
            if (stream == null) return string.Empty;
            var returnString = string.Empty;
            var count = 0;
            foreach (var b in stream)
            {
                // Each byte takes six characters with a space on each side, so neighbouring bytes
                // are two spaces apart: 0x0A followed by 0xFF gives " 0x0A  0xFF ".
                returnString += string.Format(" 0x{0:X2} ", b);
                // With oneLine set, count stays at 0, so the row break below never happens.
                if (!oneLine)
                {
                    count++;
                }
                // For 10 bytes, a break follows the 8th byte, and the last 2 bytes form a second
                // row with no break after it.
                if (count == 8)
                {
                    returnString += Environment.NewLine;
                    count = 0;
                }
            }

            return returnString;
        }
    }
}
