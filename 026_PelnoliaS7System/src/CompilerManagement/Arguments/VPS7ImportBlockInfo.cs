/*
 * Keeps a block's name text and its type and number in step. Setting BlockName or Name parses the
 * text and, on success, rewrites it from the parsed type and number. Setting Typ or Nr rebuilds
 * the text from them. The accepted form is letters followed by digits, with optional whitespace
 * between.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Pelnolia.S7System.S7Block;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.S7System.CompilerManagement.Arguments
{
    public partial class VPS7ImportBlockInfo
    {
        String _blockName;
        EVPBlockTypes _typ = EVPBlockTypes.UnKnown;
        int _nr = 1;

        public String BlockName
        {
            get { return _blockName; }
            set
            {
                _blockName = value;
                Parse();
            }
        }

        public String SymbolName { get; set; }

        public String FileName { get; set; }
        public String Version { get; set; }

        public EVPBlockTypes Typ
        {
            get { return _typ; }
            set
            {
                _typ = value;
                UpdateBlockStr();
            }
        }

        public int Nr
        {
            get { return _nr; }
            set
            {
                _nr = value;
                UpdateBlockStr();
            }
        }

        public string Name
        {
            get { return _blockName; }
            set
            {
                _blockName = value;
                Parse();
            }
        }

        public VPS7ImportBlockInfo()
        {
        }

        public VPS7ImportBlockInfo(String blockString)
        {
            BlockName = blockString;
        }

        /// <summary>
        /// Sets the type field directly and the number through Nr, so the name is built once, after
        /// both values are set.
        /// </summary>
        public VPS7ImportBlockInfo(EVPBlockTypes typ, int nr)
        {
            _typ = typ;
            Nr = nr;
        }

        void UpdateBlockStr()
        {
            // The type's text from S7BlockTypes.Parse is followed directly by the number. "DB 12"
            // therefore loses its space, and InvariantCulture keeps the digits plain.
            _blockName = (S7BlockTypes.Parse(Typ) + Nr.ToString(CultureInfo.InvariantCulture));
        }

        public void Parse()
        {
            // The out parameters write straight into the fields. Even when parsing fails and the
            // text stays as given, Typ and Nr are overwritten, for example with UnKnown and 0.
            if (Parse(_blockName, out _typ, out _nr))
            {
                UpdateBlockStr();
            }
        }

        /// <summary>
        /// Splits a block name such as "OB1" or "DB 12" into type and number; false when the
        /// letters name no block type or no number follows.
        /// </summary>
        public static bool Parse(string blockName, out EVPBlockTypes typ, out int nr)
        {
            // Null becomes an empty string and fails the match. The whole trimmed text must match,
            // so "OB1a" or "1OB" fails.
            var match = Regex.Match(blockName?.Trim() ?? string.Empty, @"^([A-Za-z]+)\s*(\d+)$");
            typ = match.Success ? S7BlockTypes.Parse(match.Groups[1].Value) : EVPBlockTypes.UnKnown;
            nr = 0;
            // NumberStyles.None accepts bare digits only, and values beyond Int32 make TryParse
            // fail. Whenever false is returned, nr is 0.
            return typ != EVPBlockTypes.UnKnown && int.TryParse(match.Groups[2].Value, NumberStyles.None, CultureInfo.InvariantCulture, out nr);
        }

        public override String ToString()
        {
            return BlockName;
        }
    }
}
