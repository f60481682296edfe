/*
 * Builds a side-by-side hex view of two system data blocks and marks the bytes that differ. Each
 * block's stream is split into lines of 16 bytes. Each byte is tagged as header, parameter or
 * component data using the lengths in its SystemBlockHeader. Lines from the first block are then
 * matched to lines of the second by their starting offset, and VPSdbHexLine.CompareWith flags the
 * differing bytes on both sides.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockComparers
{
    public class VPSdbHexComparer
    {
        public ObservableCollection<VPSdbHexLine> Sdb1Dictionary { get; set; }
        public ObservableCollection<VPSdbHexLine> Sdb2Dictionary { get; set; }

        /// <summary>
        /// Both collections are rebuilt on every call. A block with no stream gets
        /// CreateBinaryStream called first. Lines that exist only in the second block are never
        /// visited, so their bytes are not marked as different.
        /// </summary>
        public void Compare(IVPS7SystemDataBlock sdb1, IVPS7SystemDataBlock sdb2)
        {
            Sdb1Dictionary = new ObservableCollection<VPSdbHexLine>();
            Sdb2Dictionary = new ObservableCollection<VPSdbHexLine>();

            if (sdb1 != null && sdb1.Stream == null) sdb1.CreateBinaryStream();
            if (sdb2 != null && sdb2.Stream == null) sdb2.CreateBinaryStream();


            if (sdb1 != null && sdb1.Stream != null)
            {
                FillSdbDictionary(sdb1, Sdb1Dictionary);
            }
            if (sdb2 != null && sdb2.Stream != null)
            {
                FillSdbDictionary(sdb2, Sdb2Dictionary);
            }

            foreach (var line in Sdb1Dictionary)
            {
                line.CompareWith(Sdb2Dictionary.FirstOrDefault(l => l.LineIndex == line.LineIndex));
            }
        }

        /// <summary>
        /// Groups the stream into lines of 16 bytes. LineIndex holds the byte offset of each line's
        /// first byte, so lines are 0, 16, 32 and so on. Dictionary keys are absolute stream
        /// positions.
        /// </summary>
        private void FillSdbDictionary(IVPS7SystemDataBlock sdb1, ICollection<VPSdbHexLine> dictionary)
        {
            var lineIndex = 0;
            var countValues = 0;

            var line = new VPSdbHexLine {LineIndex = lineIndex, SdbDictionary = new SortedDictionary<int, VPSdbHexItem>()};

            // A block without a SystemBlockHeader leaves the collection empty.
            if (sdb1.SystemBlockHeader == null) return;

            for (var ix = 0; ix < sdb1.Stream.Length; ix++)
            {
                var value = sdb1.Stream[ix];
                var item = new VPSdbHexItem { Byte = value, Position = ix };

                // The range checks are inclusive at both ends, so a boundary byte can carry two
                // flags. Byte 36 is both header and parameter. With 10 parameter bytes, parameters
                // span 36 to 46 and components start at 46.
                if (ix <= 36) item.IsHeaderItem = true;
                if (ix >= 36 && ix <= sdb1.SystemBlockHeader.ByteLenghtParameterData + 36) item.IsParameterItem = true;
                if (ix >= 36+sdb1.SystemBlockHeader.ByteLenghtParameterData && ix <= sdb1.SystemBlockHeader.ByteLenghtComponentsData + sdb1.SystemBlockHeader.ByteLenghtParameterData + 36) item.IsComponentItem = true;

                line.SdbDictionary.Add(ix, item);
                countValues++;
                if (countValues == 16)
                {
                    dictionary.Add(line);
                    lineIndex++;
                    countValues = 0;
                    line = new VPSdbHexLine { LineIndex = ix+1, SdbDictionary = new SortedDictionary<int, VPSdbHexItem>() };
                }
            }

            // A final line shorter than 16 bytes is still added, for example the last 4 bytes of a
            // 36-byte stream.
            if (line.SdbDictionary.Count > 0)
            {
                dictionary.Add(line);
            }
        }
    }
}
