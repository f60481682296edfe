using System;
using System.Diagnostics.Contracts;
using System.Linq;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPGsdParser.Model.Entries
{
    /// <summary>
    /// Klasse zu einem VPGSD-Eintrag mit konstanten Parameterdaten
    /// </summary>
    public class VPGsdParamConstEntry
    {
        /// <summary>
        /// Offset der Werte innerhalb der Parameterdaten
        /// </summary>
        public int Offset { get; set; }

        /// <summary>
        /// Die konstanten Parameterwerte
        /// </summary>
        public Byte[] Values { get; set; }

        /// <summary>
        /// The Parameter line simple entry parsed from the GSD
        /// </summary>
        public VPGsdSimpleEntry GsdEntry { get; set; }

        /// <summary>
        /// C`Tor - Computes the offset
        /// </summary>
        /// <param name="simpleEntry"></param>
        public VPGsdParamConstEntry(VPGsdSimpleEntry simpleEntry)
        {
            this.GsdEntry = simpleEntry;
            this.Values = simpleEntry.ByteArrayValue;

            // The key must contain "(offset)", as in "const_offset(5)" with offset 5. Without "("
            // the substring is taken from the start of the key.
            var indexOfParamOpeningBracket = simpleEntry.Key.IndexOf("(");
            var indexOfParamClosingBracket = simpleEntry.Key.IndexOf(")", indexOfParamOpeningBracket);

            var offsetStr = simpleEntry.Key.Substring(indexOfParamOpeningBracket + 1,
                indexOfParamClosingBracket - indexOfParamOpeningBracket - 1);

            Offset = VPStringHelper.StringToInt(offsetStr);
        }


    }
}
