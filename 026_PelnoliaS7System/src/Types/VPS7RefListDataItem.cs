/*
 * XML-serializable record for one reference-list entry: operand, symbol, block, network, code
 * position and related attributes. The network it points to is excluded from serialization. IlCode
 * builds, on each read, a numbered excerpt of the network's source code around the line that
 * CodePosition names, with up to Awlmaxno lines before and after it.
 */
using System;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Interfaces;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.S7System.Types
{
    /// <summary>
    /// Data container for VPS7References-Lists
    /// </summary>    
    [Serializable]
    [XmlRoot(ElementName = "S7RefListDataItem", IsNullable = false, Namespace = "")]
    public class VPS7RefListDataItem : IVPS7RefListDataItem
    {
        /// <summary>
        /// Number of context lines shown on each side of the referenced line in IlCode.
        /// </summary>
        private const int Awlmaxno = 5;

        [XmlAttribute]
        public string Operand { get; set; }
        [XmlAttribute]
        public string Symbol { get; set; }
        [XmlAttribute]
        public string Blockname { get; set; }
        [XmlAttribute]
        public int NetworkNumber { get; set; }
        [XmlAttribute]
        public string CodePosition { get; set; }
        [XmlAttribute]
        public EVPGraphicalCodePosition CodePositionDetail { get; set; }
        [XmlAttribute]
        public EVPAssignmentType ValueAccessType { get; set; }
        [XmlAttribute]
        public string Linecontent { get; set; }
        [XmlAttribute]
        public string AddressOffset { get; set; }
        [XmlAttribute]
        public int AddressOffsetFirstPartAsInteger { get; set; }
        [XmlAttribute]
        public bool IsAddressOffsetFirstPartAInteger { get; set; }
        [XmlAttribute]
        public ushort Syntax { get; set; }
        [XmlAttribute]
        public EVPS7VariableOperandType Operandtype { get; set; }
        [XmlAttribute]
        public string AddInfo { get; set; }

        [XmlAttribute]
        public string BlockSymbol { get; set; }

        /// <summary>
        /// Not serialized, so after deserialization it is null until set again, and IlCode returns
        /// an empty string.
        /// </summary>
        [XmlIgnore]
        public IVPS7CodeNetwork CodeNetwork { get; set; }

        /// <summary>
        /// Recomputed on every read. Being get-only, it is not written by XmlSerializer.
        /// </summary>
        public string IlCode => ShowAwlCode();

        /// <summary>
        /// String properties start as empty strings rather than null, so consumers and
        /// serialization see "" when nothing was set.
        /// </summary>
        public VPS7RefListDataItem()
        {
         
            this.Symbol = string.Empty;
            this.Operand = string.Empty;
            this.Blockname = string.Empty;
            this.CodePosition = String.Empty;
            this.ValueAccessType = EVPAssignmentType.None;
            this.Linecontent = String.Empty;
            this.AddressOffset = String.Empty;
            this.Syntax = 0xFFFF;
            this.AddInfo = String.Empty;
            this.BlockSymbol = String.Empty;
        }

       
        private string ShowAwlCode()
        {
            // A missing network, code, provider or source, or whitespace-only source, gives an
            // empty excerpt.
            if (this.CodeNetwork?.Code?.SourceCodeProvider?.SourceCode == null ||
                this.CodeNetwork.Code.SourceCodeProvider.SourceCode.IsNullOrWhitespace())
                return string.Empty;


            // Splits on "\n" only, so each line keeps any carriage return that was in the source.
            string[] lines = Regex.Split(this.CodeNetwork.Code.SourceCodeProvider.SourceCode, "\n");
            int startIndex = 0;     // First line
            int last = lines.Length;
            string result = string.Empty;
            int lineNr;

            // CodePosition is taken as a 1-based line number. If it does not parse as an int, the
            // result stays empty.
            if (int.TryParse(CodePosition, out lineNr))
            {
                if ((lineNr - Awlmaxno - 1) > 0)
                {
                    startIndex = lineNr - Awlmaxno - 1;
                }

                // Near the end of the source, last stays at lines.Length, so fewer trailing lines
                // are shown.
                if ((lineNr + Awlmaxno) < lines.Length)
                {
                    last = lineNr + Awlmaxno;
                }

                for (int i = 0; i < (last - startIndex); i++)
                {
                    int p = i + startIndex;

                    // Display numbers 1 to 9 get a leading space so they line up with two-digit
                    // numbers.
                    if (p < 9)
                    {
                        result += " " + (p + 1).ToString(System.Globalization.CultureInfo.InvariantCulture) + ": " + lines[p] + "\n";
                    }
                    else
                        result += (p + 1).ToString(System.Globalization.CultureInfo.InvariantCulture) + ": " + lines[p] + "\n";
                }

                if (result.Length > 0)
                {
                    // Drops the last two characters of the built text, which include the final
                    // "\n".
                    result = result.Substring(0, result.Length - 2);
                }
            }

            return result;
        }
    }
}
