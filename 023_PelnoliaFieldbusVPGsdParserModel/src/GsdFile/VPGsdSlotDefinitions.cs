/*
 * Reads the slot lines of a GSD structure entry into one record per slot, holding the slot number,
 * its default module id and the module ids allowed as alternatives. Lines that do not match the
 * slot pattern are skipped, and records keep the order of their lines.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Pelnolia.Fieldbus.VPGsdParser.Model.Entries;

namespace Pelnolia.Fieldbus.VPGsdParser.Model.GsdFile
{
    public class VPGsdSlotDefinitions
    {
        public VPGsdSlotDefinitions(VPGsdStructureEntry structureEntry)
        {
            SlotDefinitionEntries = new List<VPGSdSlotDefinitionEntry>();
            ParseStructureEntry(structureEntry);
        }

        private void ParseStructureEntry(VPGsdStructureEntry structureEntry)
        {
            foreach (var line in structureEntry.GsdLines)
            {
                //"Slot(1)   = "Anybus Submodule"  2 1,6,12-22"
                //"Slot(13)  = "default id"        0                // empty slot    
                //"Slot(2)   = "default id"        1"
                var match = Regex.Match(line, @"[\s\t]*Slot\((?<slotNumber>\d+)\)" +
                                              @"([\s\t]*[=][\s\t]*)" +
                                              @"""[\w\s\-_]*""" +
                                              @"[\s\t]*(?<defaultModuleId>\d+)\s*" +
                                              @"(?<optionalSlots>[\d-,\s]*)");
                // A line matches when it has Slot(n), an equals sign, a quoted name of word
                // characters, spaces, hyphens or underscores, and a default module id. Any other
                // character in the name makes the line be skipped.
                if (match.Success)
                {
                    VPGSdSlotDefinitionEntry entry = new VPGSdSlotDefinitionEntry(Int32.Parse(match.Groups["slotNumber"].Value), 
                                                                                  Int32.Parse(match.Groups["defaultModuleId"].Value));
                    // The optional list mixes single ids and inclusive ranges. For example,
                    // '1,6,12-22' adds 1, 6 and the eleven ids 12 to 22.
                    var alternativeModules = match.Groups["optionalSlots"].Value;
                        
                    //range1,2,3,4,range2-5
                    foreach (var alternative in alternativeModules.Split(','))
                    {
                    var ranges = alternative.Split('-');

                    // For a range, both ends must parse and the end must not exceed 65535, the
                    // largest unsigned 16-bit value. A start above the end adds nothing, and a
                    // token such as '1-2-3' uses only its first two parts.
                    if (1 < ranges.Length)
                    {
                        int rangeBegin;
                        int rangeEnd;
                        // module references are Unsigned16 values
                        if (Int32.TryParse(ranges[0], out rangeBegin) && Int32.TryParse(ranges[1], out rangeEnd) &&
                            rangeEnd <= UInt16.MaxValue)
                        {
                            for (int i = rangeBegin; i <= rangeEnd; i++)
                            {
                                entry.AlternativeModules.Add(i);
                            }
                        }
                    }
                    else
                    {
                        var slotsInRange = alternative.Split(',');

                        foreach (var slotInRange in slotsInRange)
                        {
                            int slot;
                            // Int32.TryParse accepts surrounding whitespace, so ' 6' counts, while
                            // empty or non-numeric tokens are dropped.
                            if(Int32.TryParse(slotInRange, out slot))
                                entry.AlternativeModules.Add(slot);
                        }
                    }
                    }

                    SlotDefinitionEntries.Add(entry);
                }
            }
        }

        public ICollection<VPGSdSlotDefinitionEntry> SlotDefinitionEntries { get; private set; }
    }

    public class VPGSdSlotDefinitionEntry
    {
        public VPGSdSlotDefinitionEntry(int slotNumber, int defaultModuleId)
        {
            SlotNumber = slotNumber;
            DefaultModuleId = defaultModuleId;
            AlternativeModules = new List<int>();
        }

        public int SlotNumber { get; private set; }
        public int DefaultModuleId { get; private set; }
        public ICollection<int> AlternativeModules { get; private set; }
    }
}
