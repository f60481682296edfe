/*
 * One 16-byte row of a hex view, keyed by absolute stream position, that can flag differences
 * against a matching row.
 */
using System.Collections.Generic;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockComparers
{
    public class VPSdbHexLine
    {
        public SortedDictionary<int, VPSdbHexItem> SdbDictionary { get; set; }
        public long LineIndex { get; set; }

        public string LineIndexText
        {
            get
            {
                // Shows the starting offset as four hex digits followed by a colon, for example 32
                // gives "0020:".
                return string.Format("{0:X4}:",LineIndex);
            }
        }

        /// <summary>
        /// Bytes at the same position with different values are marked on both lines. A position
        /// missing from cmpLine is marked only on this line. Positions present only in cmpLine are
        /// left unmarked. A null cmpLine or a null own dictionary changes nothing.
        /// </summary>
        public void CompareWith(VPSdbHexLine cmpLine)
        {
            if(cmpLine == null) return;
            if(SdbDictionary == null) return;

            foreach (var kvp in this.SdbDictionary)
            {
                if (cmpLine.SdbDictionary.ContainsKey(kvp.Key))
                {
                    if (cmpLine.SdbDictionary[kvp.Key].Byte != kvp.Value.Byte)
                    {
                        kvp.Value.IsDifferent = true;
                        cmpLine.SdbDictionary[kvp.Key].IsDifferent = true;
                    }
                }
                else
                {
                    kvp.Value.IsDifferent = true;
                }
            }
        }

    }
}
