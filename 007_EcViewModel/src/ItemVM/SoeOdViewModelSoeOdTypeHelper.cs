/*
 * Derives a configured SoE entry's shown value, text, modified flag and font weight, letting a
 * matching init command override the entry's own value.
 */
using EcCore;

namespace EcViewModel.ItemVM
{
    /// <summary> Helper-class to convert initial SoE objects into SoE viewmodel objects. </summary>
    public class SoeOdViewModelSoeOdTypeHelper
    {
        public static object ConvertSoeOdEntry(EcSlaveCfgSoe.OdEntry soeEntry, InitCmdsViewModelSoeItem initCmd) 
        {
            // The init command's value takes precedence, and a null entry without one yields null.
            if ((initCmd != null) && (initCmd.InitCmdToWrite != null))
            {
                return initCmd.InitCmdToWrite.InitCmdValue;
            }
            else
            {
                if (soeEntry == null)
                    return null;
                else
                    return soeEntry.Value;
            }
        }

        public static string ConvertSoeOdEntryToString(EcSlaveCfgSoe.OdEntry soeEntry, InitCmdsViewModelSoeItem initCmd) 
        {
            // The text comes from initCmd.ValueToWrite, a different property from the
            // InitCmdToWrite used for the value, formatted by the entry. Without either, the
            // result is "-".
            if ((initCmd != null) && (initCmd.ValueToWrite != null))
            {
                return soeEntry.ValueToFormattedString(initCmd.ValueToWrite);
            }
            else
            {
                if ((soeEntry == null) || (soeEntry.Value == null))
                    return "-";
                else
                    return soeEntry.ValueAsString;
            }
        }

        public static bool ConvertSoeOdEntryToModified(EcSlaveCfgSoe.OdEntry soeEntry, InitCmdsViewModelSoeItem initCmd) 
        {
            // Modified means an init command whose value string the entry can convert back to a
            // value.
            if ((initCmd != null) 
                && (initCmd.InitCmdToWrite != null)
                && (soeEntry.ByteArrayStringToValue(initCmd.InitCmdToWrite.InitCmdValueAsString) != null))
                    return true;
            return false;
        }

        public static System.Windows.FontWeight ConvertSoeOdEntryToFontWeight(EcSlaveCfgSoe.OdEntry soeEntry, InitCmdsViewModelSoeItem initCmd) 
        {
            if (!ConvertSoeOdEntryToModified(soeEntry, initCmd))
                return System.Windows.FontWeights.Normal;
            return System.Windows.FontWeights.Bold;
        }
    }
}
