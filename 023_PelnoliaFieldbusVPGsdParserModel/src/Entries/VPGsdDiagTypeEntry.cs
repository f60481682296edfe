/*
 * Models a diagnostic type block. The constructor reads the type byte from the block's first line
 * and keeps the whole block. The bit and area sub-entries are parsed lazily on first access and
 * cached as lists. Bit entries come from lines whose key starts with x_unit_diag_bit, ignoring
 * case. Area entries come from lines keyed exactly x_unit_diag_area; each is expanded into a
 * nested structure, and the scan then skips past it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Pelnolia.Fieldbus.VPGsdParser.Model.GsdFile;

namespace Pelnolia.Fieldbus.VPGsdParser.Model.Entries
{
    /// <summary>
    /// Klasse zum Diagtype-Entry
    /// </summary>
    public class VPGsdDiagTypeEntry
    {
        /// <summary>
        /// Eigene VPGSD-Syntax
        /// </summary>
        public VPGsdStructureEntry Entry { get; set; }

        /// <summary>
        /// unit_diag_type
        /// </summary>
        public byte Type { get; set; }

        private IEnumerable<VPGsdDiagBitEntry> _diagBitEntries;
        /// <summary>
        /// Die x_unit_diag_bit-Einträge
        /// </summary>
        public IEnumerable<VPGsdDiagBitEntry> DiagBitEntries
        {
            get
            {
                // ToList runs the iterator once and caches the result, so changes to Entry made
                // after the first read are not reflected.
                return this._diagBitEntries ?? (this._diagBitEntries = CreateGsdDiagBitEntries().ToList());
            }
        }
        
        private IEnumerable<VPGsdDiagAreaEntry> _diagAreaEntries;
        /// <summary>
        /// Die x_unit_diag_area-Einträge
        /// </summary>
        public IEnumerable<VPGsdDiagAreaEntry> DiagAreaEntries
        {
            get
            {
                return this._diagAreaEntries ?? (this._diagAreaEntries = CreateDiagAreaEntries().ToList());
            }
        }

        /// <summary>
        /// C`Tor
        /// </summary>
        public VPGsdDiagTypeEntry(VPGsdStructureEntry gsdStructureEntry)
        {
            this.Type = new VPGsdSimpleEntry(gsdStructureEntry.GsdLines[0]).ByteValue;
            this.Entry = gsdStructureEntry;
        }
        
        /// <summary>
        /// Factory-Methode, welche VPGSD-Diag-Eintraege erstellt
        /// </summary>
        IEnumerable<VPGsdDiagBitEntry> CreateGsdDiagBitEntries()
        {
            for (int i = 0; i < this.Entry.GsdLineCount; i++)
            {
                // Only lines containing "=" are turned into simple entries; other lines are passed
                // over.
                if (this.Entry.GsdLines[i].Contains("="))
                {
                    var entry = new VPGsdSimpleEntry(this.Entry.GsdLines[i]);

                    if (entry.Key.StartsWith("x_unit_diag_bit", true, CultureInfo.InvariantCulture))
                    {
                        yield return new VPGsdDiagBitEntry(entry);
                    }
                }
            }
        }

        /// <summary>
        /// Factory-Methode, welche VPGSD-Diag-Eintraege erstellt
        /// </summary>
        IEnumerable<VPGsdDiagAreaEntry> CreateDiagAreaEntries()
        {
            var i = 0;
            while (i < this.Entry.GsdLineCount)
            {
                if (this.Entry.GsdLines[i].Contains("="))
                {
                    var entry = new VPGsdSimpleEntry(this.Entry.GsdLines[i]);

                    // Unlike the bit scan, this comparison is exact and case-sensitive.
                    if (entry.Key == "x_unit_diag_area")
                    {
                        // The nested structure is cut from a copied list of the block's lines,
                        // starting at line i.
                        var diagAreaStrucureEntry = VPGsdStructureEntry.Create(i, this.Entry.GsdLines.Cast<string>().ToList(), "x_unit_diag_area");
                        yield return new VPGsdDiagAreaEntry(diagAreaStrucureEntry);
                        // Together with the i++ below, this moves i to the line after the nested
                        // block; e.g. a 4-line area found at i=2 sets i to 5, then 6.
                        i += diagAreaStrucureEntry.GsdLineCount - 1;
                    }
                }

                i++;
            }
        }
    }
}
