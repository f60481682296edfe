/*
 * Derives the value, display text and font weight of one CoE object dictionary sub entry, letting
 * a pending init command override the entry's own value. Callers pass the entry and the init
 * command found for it, and either may be null. Each method checks the init command first and
 * falls back to the entry.
 */
using System;
using System.Windows;
using EcCore;
using EcEniEngine;

namespace EcViewModel.ItemVM
{
    public class CoeOdViewModelCoeOdTypeHelper
    {
        #region Public methods

        /// <summary>
        /// Precedence is the init command value, then the entry value, then null; with no init
        /// command and no entry the result is null.
        /// </summary>
        public static object ConvertCoeOdEntry(EcSlaveCfgCoe.OdSubEntry coeEntry, InitCmdsViewModelCoeItem initCmd)
        {
            if (initCmd?.InitCmdToWrite != null)
            {
                return initCmd.InitCmdToWrite.InitCmdValue;
            }

            if (coeEntry == null)
            {
                return null;
            }

            return coeEntry.Value;
        }

        /// <summary>
        /// Returns "-" when there is neither a pending value nor an entry value.
        /// </summary>
        public static string ConvertCoeOdEntryToString(EcSlaveCfgCoe.OdSubEntry coeEntry, InitCmdsViewModelCoeItem initCmd)
        {
            // When an init value is pending, coeEntry formats that value if present.
            if (initCmd?.ValueToWrite != null)
            {
                return coeEntry != null ? coeEntry.ValueToFormattedString(initCmd.ValueToWrite) : initCmd.ValueToWrite.ToString();
            }
            else
            {
                if (coeEntry == null || coeEntry.Value == null)
                {
                    return "-";
                }

                return coeEntry.ValueAsString;
            }
        }

        /// <summary>
        /// Compares text rather than objects: if ValueAsString is "5" and the formatted pending
        /// value is "7", the entry counts as modified, while equal text gives false even for
        /// differently typed objects.
        /// </summary>
        public static bool ConvertCoeOdEntryToModified(EcSlaveCfgCoe.OdSubEntry coeEntry, InitCmdsViewModelCoeItem initCmd)
        {
            // This checks InitCmdToWrite but formats ValueToWrite, and only when coeEntry is present.
            if (initCmd?.InitCmdToWrite != null && coeEntry != null)
            {
                string oldValueString = coeEntry.ValueAsString;
                string newValueString = coeEntry.ValueToFormattedString(initCmd.ValueToWrite);

                if (!oldValueString.Equals(newValueString))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Bold marks entries whose pending value differs from the current one; all others get
        /// Normal.
        /// </summary>
        public static FontWeight ConvertCoeOdEntryToFontWeight(EcSlaveCfgCoe.OdSubEntry coeEntry,
            InitCmdsViewModelCoeItem initCmd)
        {
            return ConvertCoeOdEntryToModified(coeEntry, initCmd) ? FontWeights.Bold : FontWeights.Normal;
        }

    }
}
