using Pelnolia.S7System.S7Configuration.ExternalDefinitions;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPGsdParser.Model.Entries
{
    /// <summary>
    /// This class describes an entry within a gsd file. 
    /// A gsd-file contain several of this entries. 
    /// These Prm_Data_Ref (Prm_Text) parser entries are defined within a GSD file:
    /// 
    /// Example:
    /// Prm_Text_Ref(0)= 666 
    /// Prm_Text_Ref(2)= 107 
    /// Prm_Text_Ref(3)= 306 
    /// Prm_Text_Ref(4)= 107 
    /// Prm_Text_Ref(5)= 307 
    /// Prm_Text_Ref(8)= 111
    /// </summary>
    public class VPGsdParamDataRefEntry : IVPExternalParameterReferenceEntry
    {
        #region public properties
        public int Offset { get; set; }
        public int Number { get; set; }
        public VPGsdSimpleEntry GsdEntry { get; set; }
        #endregion

        #region constructor
        public VPGsdParamDataRefEntry(VPGsdSimpleEntry simpleEntry)
        {
            GsdEntry = simpleEntry;
            Number = simpleEntry.IntValue;

            // The key must contain "(n)". Without a '(' the search starts at -1 and throws.
            var offsetPos = simpleEntry.Key.IndexOf("(");
            var offsetPosEnd = simpleEntry.Key.IndexOf(")", offsetPos);
            // "prm_text_ref(5)" gives Offset 5, and Number is the value after '='.
            var offsetAsString = simpleEntry.Key.Substring(offsetPos + 1, offsetPosEnd - offsetPos - 1);
            Offset = VPStringHelper.StringToInt(offsetAsString);
        }
        #endregion
    }
}
