using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Pelnolia.S7System.S7Configuration.ExternalDefinitions;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPGsdParser.Model.Entries
{
    /// <summary>
    /// This class describes an entry within a gsd file. 
    /// A gsd-file contain several of this entries. 
    /// </summary>
    /// <remarks>
    /// These Prm_Text parser entries are defined within a GSD file:
    /// 
    ///     textlist := prm_text_defdata '{' prm_text_def '}'
    ///
    ///     prm_text_def := 'prmtext' '=' integer { prm_text_assign }
    ///         'endprmtext'
    ///
    ///     prm_text_assign := 'text' '({' integer '})' '=' '{"' text '"}'
    /// 
    ///     Example:
    ///     PrmText = 306
    ///     Text(0) ="no"
    ///     Text(1) ="yes"
    ///     EndPrmText
    /// </remarks>
    public class VPGsdParamTextEntry : IVPExternalParameterTextEntry
    {
        #region public properties
        public VPGsdStructureEntry Entry { get; set; }
        public int ReferenceNumber { get; set; }
        public Dictionary<long, string> Values { get; set; }
        #endregion

        #region constructor
        public VPGsdParamTextEntry(VPGsdStructureEntry entry)
        {
            Entry = entry;
            Values = new Dictionary<long, string>();
            // PrmText = 391
            var line = entry.GsdLines[0];
            var posOfEqualSign = line.IndexOf('=');
            var referenceNumberAsString = line.Substring(posOfEqualSign + 1);
            ReferenceNumber = VPStringHelper.StringToInt(referenceNumberAsString);

            var lineCounter = 0;
            // this values are not converted to bytevalues!!
            line = entry.GsdLines[++lineCounter];
            while (!line.StartsWith("endprmtext", true, CultureInfo.InvariantCulture))
            {
                if (line.StartsWith("Text", true, CultureInfo.InvariantCulture))
                {
                    // Text(2) ="X4"
                    posOfEqualSign = line.IndexOf('=');
                    // The key is taken left of the '=' (the -1 drops the char before it), e.g.
                    // "Text(2) =" gives 2.
                    var dataValue = VPStringHelper.StringToLong(Regex.Replace(line.Substring(0, posOfEqualSign - 1).Replace(" ", string.Empty), @"Text\(", string.Empty, RegexOptions.IgnoreCase).Replace(")", string.Empty));
                    var firstMarkOfQuote = line.IndexOf('"');
                    var secondMarkOfQuote = line.IndexOf('"', firstMarkOfQuote + 1);

                    var textvalue = line.Substring(firstMarkOfQuote + 1, secondMarkOfQuote - firstMarkOfQuote - 1);
                    textvalue =
                       textvalue.Trim(); //remove whitespaces...some gsd-files have these whitespaces behind a textvalue.
                    // If the same value appears twice, the first text wins.
                    if (!Values.ContainsKey(dataValue))
                        Values.Add(dataValue, textvalue);
                }
                // This stops at the last line when EndPrmText is missing, so the loop never reads
                // past the collected lines.
                if (lineCounter >= entry.GsdLineCount - 1) break;
                line = entry.GsdLines[++lineCounter];
            }
        }
        #endregion
    }
}
