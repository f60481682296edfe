using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using Pelnolia.Fieldbus.VPGsdParser.Model.GsdFile;

namespace Pelnolia.Fieldbus.VPGsdParser.Model.Entries
{
    /// <summary>
    /// This class describes an entry within a gsd file. 
    /// A gsd-file contain several of this entries. 
    /// </summary>
    /// <remarks>
    /// There are three different types of parser entries: Prm_Data, Prm_Data_Ref, Prm_Text and any other one.
    ///
    /// These Example shows what parser entries are defined within a GSD file:
    ///
    ///    usr_prm_def := 'EXT_USER_PRM_DATA' assignment '{' visible '}' |
    ///                    'EXT_USER_PRM_DATA' assignment '{' visible '}' |
    ///                    'EXT_USER_PRM_DATA_OFFSET' assignment |
    ///                    'EXT_USER_PRM_DATA_MAX_OFFSET' assignment |
    ///                    textlist
    /// 
    /// Corresponding to the GSD-File, the Prm-Data are defined by three lines:
    /// 1) The definition part
    ///    Example:
    ///    1.1) Prm_Data-definition: EXT_USER_PRM_DATA =x "...." (VPGsdParserEntry)
    ///    1.2) Prm_Data-definition: EXT_USER_PRM_DATA_REF(n) = x (VPGsdParser ReferenceEntry)
    ///    1.3) other entries (VPGsdParserSimpleReferenceEntry)
    /// 2) The definition part about the data
    /// 3) End of definition
    ///    Example for "Prm-Data": 
    ///    ExtUserPrmData=154 "Group 1: DP-V1 Alarm-ACK allowed"
    ///    Bit(0) 0 0-1    # Bit 0
    ///    Bit(1) 0 0-1    # Bit 1
    ///
    ///    Prm_Data_Ref(0)= 666 
    ///    Prm_Data_Ref(2)= 107 
    ///
    ///    PrmText = 155 
    ///    Text(0) "no interrupt_MS_for_Dx_object notification" 
    ///    Text(1) "interrupt_MS_for_Dx_object notification" 
    ///    EndPrmText
    ///
    /// </remarks>
    public class VPGsdStructureEntry
    {
        #region public properties
        public string Key { get; set; }
        public StringCollection GsdLines { get; set; }
        #endregion

        #region calculated properties
        public int GsdLineCount
        {
            get
            {
                return GsdLines.Count;
            }
        }

        #endregion

        #region public methodes
        /// <summary>
        /// Collects lines from lineIndex up to and including the first one that starts with the
        /// key's end tag, or up to the end of the file if there is none.
        /// </summary>
        public static VPGsdStructureEntry Create(int lineIndex, IList<string> gsdLines, string key)
        {
            var endTag = VPGsdConstants.Instance.GetEndTagOfKey(key);
            var linesList = new StringCollection();

            for (var lineCounter = lineIndex; lineCounter < gsdLines.Count; lineCounter++)
            {
                linesList.Add(gsdLines[lineCounter]);

                if (gsdLines[lineCounter].StartsWith(endTag, true, CultureInfo.InvariantCulture))
                    break;
            }
            return new VPGsdStructureEntry
            {
                Key = key.ToLower(),
                GsdLines = linesList
            };
        }
        #endregion
    }
}
