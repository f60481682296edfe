/*
 * Holds the loaded EMI objects, taking their names from the global IO manager's EMI set. Load
 * clears the list and passes each name through LoadEmi, which drops entries rejected by
 * CanLoadEmi; it then sorts the list with SortEmis and sets Mode to EEnabled. Save writes each
 * entry back. VerifyEmi compares a given EMI's hash with one built from the loaded EMI of the same
 * description.
 */
#region Using
using System;
using System.Collections.Generic;
using EcResources;
using System.Linq;
using Logger = EcResources.Logger;
#endregion

namespace EcCore.UpgradeV15
{
    #region class EcEmiManager
    public class EcEmiManager
    {
        #region Enums
        public enum EMode
        {
            EDisabled,
            EEnabled
        }
        #endregion

        #region Properties
        public EMode Mode { get; set; }
        public List<EcEmi> Emis { get; set; }
        #endregion

        #region Constructor
        public EcEmiManager()
        {
            Emis = new List<EcEmi>();
        }
        #endregion

        #region Load/Save

        public void Save()
        {
            foreach (EcEmi ecEmi in Emis)
            {
                ecEmi.Save();
            }
        }

        /// <summary>
        /// Loads the file before validating it, so a rejected EMI is logged by its description and
        /// dropped instead of added.
        /// </summary>
        private void LoadEmi(string emiName)
        {
            var ecEmi = new EcEmi()
            {
                FileName = emiName
            };
            ecEmi.Load(emiName);

            if (!CanLoadEmi(ecEmi))
            {
                Logger.LogManager.GlobalLogger.LogError(string.Format("EcEmiManager.LoadEmi('{0}')",
                    ecEmi.Description));
                return;
            }
            Emis.Add(ecEmi);
        }

        /// <summary>
        /// Rejects an EMI that has no name or description, or whose name or description already
        /// belongs to a loaded one, so both stay unique in the list. That uniqueness also keeps the
        /// SortEmis keys distinct, so each EMI is added back exactly once.
        /// </summary>
        public bool CanLoadEmi(EcEmi emi)
        {
            if (Logger.InternalError.AssertArgument(emi != null, "EcEmiManager.CanLoadEmi(): emi is null!"))
                return false;

            if (string.IsNullOrEmpty(emi.Name))
                return false;
            if (string.IsNullOrEmpty(emi.Description))
                return false;
            if (Emis.Any(e => e.Name.Equals(emi.Name)))
                return false;
            if (Emis.Any(e => e.Description.Equals(emi.Description)))
                return false;

            return true;
        }

        /// <summary>
        /// A null set leaves the current list and Mode unchanged. Any exception is logged and
        /// swallowed. Mode becomes EEnabled only after a complete pass, and a failure midway can
        /// leave the list partly filled.
        /// </summary>
        public void Load()
        {
            try
            {
                var emis = EcAppInstance.GlobalIoManager.GetEmiSet();
                if (emis == null)
                    return;

                Emis.Clear();
                foreach (var emi in emis)
                {
                    LoadEmi(emi);
                }

                SortEmis();

                Mode = EMode.EEnabled;
            }
            catch (Exception)
            {
                Logger.LogManager.GlobalLogger.LogError(string.Format("Couldn't load EMI's"));
            }
        }

        /// <summary>
        /// Builds one key per EMI, SortId_Description or Z_Description when SortId is 0, sorts the
        /// keys as strings and rebuilds the list in key order. Example: SortId 2 with description B
        /// gives 2_B and SortId 0 with A gives Z_A, so B comes first. Keys compare as text, so 10_x
        /// comes before 2_x.
        /// </summary>
        private void SortEmis()
        {
            var fileNames = Emis;
            var sorting = new List<string>();
            foreach (var fileName in fileNames)
            {
                var s = fileName.SortId == 0 ? string.Format("Z_{0}", fileName.Description) : string.Format("{0}_{1}", fileName.SortId, fileName.Description);
                sorting.Add(s);
            }
            sorting.Sort();

            var sortedFileNames = new List<EcEmi>();
            foreach (var element in sorting)
            {
                foreach (var fileName in fileNames)
                {
                    var s = fileName.SortId == 0 ? string.Format("Z_{0}", fileName.Description) : string.Format("{0}_{1}", fileName.SortId, fileName.Description);
                    if (element.Equals(s))
                    {
                        sortedFileNames.Add(fileName);
                    }
                }
            }

            Emis = sortedFileNames;
        }

        /// <summary>
        /// Returns true when the given hash is empty, when no loaded EMI has the same description,
        /// or when the computed hash is empty. Otherwise the first loaded EMI with a matching
        /// description decides the result by comparing hashes.
        /// </summary>
        public bool VerifyEmi(EcEmi emiToVerify)
        {
            if (Logger.InternalError.AssertArgument(emiToVerify != null, "EcEmiManager.VerifyEmi(): emiToVerify is null!"))
                return false;

            if (string.IsNullOrEmpty(emiToVerify.Hash))
                return true;

            foreach (var ecEmi in Emis)
            {
                if (!ecEmi.Description.Equals(emiToVerify.Description))
                    continue;

                string emiHash = EcEmi.BuildHash(ecEmi);
                if (string.IsNullOrEmpty(emiHash))
                    return true; // can't verify

                return (emiHash.Equals(emiToVerify.Hash));
            }
            return true;
        }
        #endregion
    }
    #endregion
}
