using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelnolia.S7System.Types
{
    public class VPCodeLines : IEnumerable<VPCodeLine>
    {
        private readonly Dictionary<uint, VPCodeLine> _codeLines;

        public VPCodeLines()
        {
            _codeLines = new Dictionary<uint, VPCodeLine>();
        }

        public int Count => _codeLines.Count;

        public bool Add(uint lineNumber, string text)
        {
            return Add(new VPCodeLine(lineNumber, text));
        }

        /// <summary>
        /// A line number already in the collection is rejected with false, and the stored line
        /// stays as it is. So to replace a line you must build a new collection.
        /// </summary>
        public bool Add(VPCodeLine codeLine)
        {
            if (_codeLines.ContainsKey(codeLine.Nr))
            {
                return false;
            }
            _codeLines[codeLine.Nr] = codeLine;
            return true;
        }

        /// <summary>
        /// Unknown numbers throw ArgumentOutOfRangeException instead of returning null, so callers
        /// that are not sure a line exists should check it first.
        /// </summary>
        public VPCodeLine GetLine(uint lineNumber)
        {
            if (!_codeLines.ContainsKey(lineNumber))
            {
                throw new ArgumentOutOfRangeException("lineNumber", $"The line with number {lineNumber} does not exist!");
            }
            return _codeLines[lineNumber];
        }

        public IEnumerable<string> GetLineTexts()
        {
            return GetOrderedPairs().Select(p => p.Value.Text);
        }

        public string GetText()
        {
            return string.Join(Environment.NewLine, GetLineTexts());
        }

        public string[] GetLineTextArray()
        {
            return GetLineTexts().ToArray();
        }

        public List<string> GetLineTextList()
        {
            return GetLineTexts().ToList();
        }

        /// <summary>
        /// Sorts by key in ascending numeric order. With no lines, the text methods give an empty
        /// sequence and GetText gives an empty string.
        /// </summary>
        private IEnumerable<KeyValuePair<uint, VPCodeLine>> GetOrderedPairs()
        {
            return _codeLines.OrderBy(line => line.Key);
        }


        public IEnumerator<VPCodeLine> GetEnumerator()
        {
            return GetOrderedPairs().Select(line => line.Value).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
