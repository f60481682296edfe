/*
 * Parses one ExtUserPrmData block, given as a VPGsdStructureEntry, into reference number, name,
 * data type, bit position or bit range, default value, min/max limits, text reference and
 * visibility. The constructor first drops lines that are empty after VPGsdFile.NormalizeString. It
 * then runs four independent setters over the same filtered list. Three of them search for their
 * own keyword line, while the data-line setter reads the second remaining line by position.
 * Anything not found keeps its property default, except TextReferenceNumber, which falls back to
 * -1, and Visible, which falls back to true.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Pelnolia.Fieldbus.VPGsdParser.Model.GsdFile;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPGsdParser.Model.Entries
{
    /// <summary>
    /// This class describes an entry within a gsd file. 
    /// A gsd-file contain several of this entries. 
    /// </summary>
    /// <remarks>
    /// Defining an ExtUserPrmData or the PrmData entry:
    /// <example for="ExtUserPrmData">
    /// example:
    /// ExtUserPrmData = 1 "Module inactive (Module_0)"
    /// Byte 0.0 0-1 0
    ///
    /// ExtUserPrmData = 21 "No diagnostics (continuous operation)/Diagnostics"
    /// Bit(0) "No diagnostics" 0
    /// Bit(0) "Diagnostics" 1
    ///
    /// ExtUserPrmData = 9 "Enable"
    /// Bit(1) 0
    /// ExtUserPrmData = 10 "Disable"
    /// Bit(1) 1
    /// </example>
    /// ===============================================================
    /// PINT MS for Dx object (Module_555)
    /// ExtUserPrmData=555 "Interrupt_MS_for_Dx_object"
    /// Byte 12 0 1
    /// ExtUserPrmData=559 "Interrupt_MS_for_Dx_object" ; bit mapping
    /// Bit(0) 0;
    /// ExtUserPrmData=564 "Interrupt_MS_for_Dx_object">enabled
    /// Bit(0) 1;
    /// PrmText = 155 /* PrmText index 155 */
    /// Text(0) "no Interrupt_MS_for_Dx_object notification"
    /// Text(1) "Interrupt_MS_for_Dx_object notification"
    /// EndPrmText
    /// ==================================================================
    /// Visible information:   
    ///  VISIBLE = 0/1
    ///  0 = Invisible, 1 = Visible if the value in the masterconfiguration
    ///  is the same as the given value behind the Visible-Token
    /// </remarks>
    public class VPGsdParamDataEntry
    {
        #region public properties
        public VPGsdStructureEntry Entry { get; set; }
        public int ReferenceNumber { get; set; }
        public int TextReferenceNumber { get; set; }
        public string Name { get; set; }
        public string DataTypeName { get; set; }
        public byte BitPosition { get; set; }
        /// <summary>
        /// Stays 0 unless the type token carries a range such as Bit(2-5); a single position like
        /// Bit(3) sets only BitPosition.
        /// </summary>
        public byte EndBit { get; set; }
        public string DefaultValue { get; set; }
        public int MinValue { get; set; }
        public int MaxValue { get; set; }
        public bool Visible { get; set; }
        #endregion

        #region constructor
        public VPGsdParamDataEntry(VPGsdStructureEntry entry)
        {
            Entry = entry;
            // The Cast is needed because GsdLines is a StringCollection; filtering out blank lines
            // means index-based reads such as gsdLinesAsList[1] count only non-empty lines.
            var gsdLinesAsList = entry.GsdLines.Cast<string>()
                .Where(item => !string.IsNullOrEmpty(VPGsdFile.NormalizeString(item)))
                .ToList();
            SetBasicInformation(gsdLinesAsList);
            SetParameterDataInformation(gsdLinesAsList);
            SetTextReferences(gsdLinesAsList);
            SetVisibleState(gsdLinesAsList);
        }

        /// <summary>
        /// ....for example, EXT_USER_PRM_DATA = 555 "Interrupt_MS_for_Dx_object"
        ///                                       Byte 12 0         1
        ///                                              |          |
        ///                                              |  bit pos |
        ///                                |   type      |   min    | max
        ///                                |   bit,...   |          |
        ///                                 ---------------------------------
        ///                                |   default   |   permissible
        /// </summary>
        private void SetParameterDataInformation(List<string> gsdLinesAsList)
        {
            // Expects the second non-empty line to be the data line, with at least three
            // space-separated tokens; a shorter block or line makes the list indexer throw. Empty
            // tokens from repeated spaces are removed next.
            var line = new List<string>(VPGsdFile.NormalizeString(gsdLinesAsList[1]).Split(' '));
            line.RemoveAll(p => p == string.Empty);

            var dataTypeAndBitPositionLine = line[0];
            var defaultValueLine = line[1];
            var minMaxLine = line[2];

            // Handles a space between type and position, e.g. tokens Bit, (0), 0, 0-1: the type
            // becomes Bit(0), the default 0 and the limits 0-1. With exactly three tokens
            // minMaxLine keeps line[2], which is the default token.
            if (line[1].Contains("("))
            {
                dataTypeAndBitPositionLine += line[1];
                defaultValueLine = line[2];
                if (line.Count > 3) minMaxLine = line[3];
            }
            else if (line[1].ToLower().StartsWith("0x"))
            {
                // A hex default is replaced by the decimal text of VPStringHelper.StringToInt's
                // result, so DefaultValue holds that integer's decimal form rather than the hex
                // text.
                defaultValueLine = VPStringHelper.StringToInt(line[1]).ToString();
            }

            SetDataTypeAndBitPosition(dataTypeAndBitPositionLine);
            DefaultValue = defaultValueLine;
            SetMinMaxParameterDataInformation(minMaxLine);
        }

        /// <summary>
        /// Reads limits by splitting on '-'. For example, 0-1 gives two parts, so Min is 0 and Max
        /// is 1. By contrast, -5-10 gives the three parts '', 5 and 10; the empty first part marks
        /// a negative minimum, giving Min -5 and Max 10. A token without '-' leaves both limits
        /// untouched.
        /// </summary>
        private void SetMinMaxParameterDataInformation(string dataLine)
        {
            //''Wert1-Wert2' bzw. alternativ '-Wert1-Wert2'
            var dataTypeAndBitPositionLine = dataLine.Split('-');
            if (dataTypeAndBitPositionLine.Length == 3)
            {
                // This three-part branch uses long.Parse and int.Parse rather than
                // VPStringHelper.StringToInt, so its parts are read as plain decimal.
                MinValue = (int) -long.Parse(dataTypeAndBitPositionLine[1]);
                MaxValue = int.Parse(dataTypeAndBitPositionLine[2]);
            }
            else
            {
                if (dataTypeAndBitPositionLine.Length > 1)
                {
                    MinValue = VPStringHelper.StringToInt(dataTypeAndBitPositionLine[0]);
                    MaxValue = VPStringHelper.StringToInt(dataTypeAndBitPositionLine[1]);
                }
            }
        }

        private void SetDataTypeAndBitPosition(string dataLine)
        {
            if (dataLine.IndexOf('(') == -1)
            {
                DataTypeName = dataLine;
                return;
            }
            // Bit(3) gives DataTypeName Bit; it must be set before SetBitPositons, which strips
            // that name from the token.
            DataTypeName = dataLine.Substring(0, dataLine.IndexOf('('));
            SetBitPositons(dataLine);
        }

        /// <summary>
        /// After the type name and parentheses are removed, Bit(3) leaves 3, which sets only
        /// BitPosition. BitArea(2-5) leaves 2-5, which fails byte parsing and is then split into
        /// BitPosition 2 and EndBit 5. Text that fails byte parsing, such as values above 255,
        /// leaves both untouched.
        /// </summary>
        private void SetBitPositons(string dataLine)
        {
            var bitPositionLine = dataLine.Replace(DataTypeName, string.Empty);
            bitPositionLine = bitPositionLine.Replace("(", string.Empty).Replace(")", string.Empty);
            byte startBit;
            if (byte.TryParse(bitPositionLine, out startBit))
            {
                BitPosition = startBit;
                return;
            }
            var bitPositionLineSplitted = bitPositionLine.Split('-');
            byte endBit;
            if (bitPositionLineSplitted.Length <= 1 || !byte.TryParse(bitPositionLineSplitted[0], out startBit) ||
                !byte.TryParse(bitPositionLineSplitted[1], out endBit)) return;

            BitPosition = startBit;
            EndBit = endBit;
        }

        private void SetBasicInformation(IEnumerable<string> gsdLinesAsList)
        {
            // Case-insensitive prefix match that takes the first header line anywhere in the
            // block; without one, ReferenceNumber stays 0 and Name stays null.
            var prmDataLine = gsdLinesAsList.FirstOrDefault(item => item.StartsWith("extuserprmdata", true, CultureInfo.InvariantCulture));
            if (prmDataLine == null)
            {
                return;
            }
            VPGsdFile.NormalizeString(prmDataLine);
            var firstExtuserprmData = prmDataLine.IndexOf('=');
            var firstMarkOfQuote = prmDataLine.IndexOf('"');

            // ExtUserPrmData=555 "Interrupt" gives the reference text 555, taken between '=' and
            // the first quote, and Name Interrupt, taken between the first two quotes. The header
            // therefore needs two quotes after its '='.
            var referenceNumberAsString = prmDataLine.Substring(firstExtuserprmData + 1, firstMarkOfQuote - firstExtuserprmData - 1);
            ReferenceNumber = VPStringHelper.StringToInt(referenceNumberAsString);
            var secondMarkOfQuote = prmDataLine.IndexOf('"', firstMarkOfQuote + 1);
            Name = prmDataLine.Substring(firstMarkOfQuote + 1, secondMarkOfQuote - firstMarkOfQuote - 1);
        }

        private void SetTextReferences(IEnumerable<string> gsdLinesAsList)
        {
            // Set before the search, so a block without a prm_text_ref line reports -1.
            TextReferenceNumber = -1;
            var prmTextLine = gsdLinesAsList.FirstOrDefault(item => item.StartsWith("prm_text_ref", true, CultureInfo.InvariantCulture));
            if (prmTextLine == null)
            {
                return;
            }
            TextReferenceNumber = GetNumberAfterEqualSign(prmTextLine);
        }

        private void SetVisibleState(IEnumerable<string> gsdLinesAsList)
        {
            Visible = true;
            var visibleLine = gsdLinesAsList.FirstOrDefault(item => item.StartsWith("visible", true, CultureInfo.InvariantCulture));
            if (visibleLine == null)
            {
                return;
            }
            var visible = GetNumberAfterEqualSign(visibleLine);
            // Only an explicit 0 hides the parameter; any other number after '=' leaves Visible
            // true.
            if (visible == 0)
            {
                Visible = false;
            }
        }

        private int GetNumberAfterEqualSign(string lineVisibleState)
        {
            // Spaces are removed first, so Visible = 0 becomes Visible=0 and the converted text is
            // 0. Without any '=', IndexOf gives -1 and the whole line is converted.
            lineVisibleState = lineVisibleState.Replace(" ", string.Empty);
            var posFirstEqualSign = lineVisibleState.IndexOf('=');
            return VPStringHelper.StringToInt(lineVisibleState.Substring(posFirstEqualSign + 1));
        }
        #endregion
    }
}
