/*
 * Builds one diagnostic area from a structure entry. The first line holds the bit range as
 * "start-end" after the "=". Each line between the first and the last becomes a value-to-text
 * pair, keyed by the line's integer key info.
 */
using System;
using System.Collections.Generic;
using Pelnolia.Fieldbus.VPGsdParser.Model.GsdFile;

namespace Pelnolia.Fieldbus.VPGsdParser.Model.Entries
{
    public class VPGsdDiagAreaEntry
    {
        /// (unit_diag_area = 0 - 1)
        public short BitStartPosition { get; set; }
        /// (unit_diag_area = 0 - 1)
        public short BitEndPosition { get; set; }
        /// (unit_diag_area= 0 - 1)
        public Dictionary<ushort, string> Values { get; set; }

        public VPGsdDiagAreaEntry(VPGsdStructureEntry gsdStructureEntry)
        {
            string firstLineLine = VPGsdFile.NormalizeString(gsdStructureEntry.GsdLines[0]);

            //! Die 1. Zeile beinhaltet Start und Endpunkt
            string[] bitPositions = firstLineLine.Split('=')[1].Split(new string[] { "-" }, StringSplitOptions.None);

            // A range line without "-" splits into a single part, so reading bitPositions[1]
            // throws.
            BitStartPosition = short.Parse(bitPositions[0]);
            BitEndPosition = short.Parse(bitPositions[1]);

            Values = new Dictionary<ushort, string>();

            if (gsdStructureEntry.GsdLineCount > 2)
            {
                for (int i = 1; i < gsdStructureEntry.GsdLineCount - 1; i++)
                {
                    var entry = new VPGsdSimpleEntry(VPGsdFile.NormalizeString(gsdStructureEntry.GsdLines[i]));

                    // A repeated key overwrites the earlier text instead of throwing.
                    Values[(ushort) entry.IntKeyInfo] = entry.StringValueOnly;
                }
            }
        }

    }
}
