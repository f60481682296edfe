/*
 * Loads the EMI definitions named by the global IO manager. It rejects any EMI without a name or
 * description, or one that repeats the name or description of an EMI already loaded. The loaded
 * EMIs are then ordered by SortId and description. Load resets the list, loads each EMI, sorts
 * them and enables the manager. Any exception is logged, and Mode is left as it was. VerifyEmi
 * compares a stored hash with one rebuilt from the loaded EMI that has the same description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EcResources;
using EcResources.Logger;

namespace EcCore
{
    public class EcEmiManager
    {
        #region Type declarations
        public enum EMode
        {
            EDisabled = 0,
            EEnabled
        }
        #endregion

        #region Constructor

        public EcEmiManager()
        {
            Emis = new List<EcEmi>();
        }

        #endregion

        #region Attributes

        /// <summary>
        /// Mode starts as EDisabled, the enum default, and only a Load that completes sets it to
        /// EEnabled.
        /// </summary>
        public EMode Mode { get; set; }
        public List<EcEmi> Emis { get; set; }
        #endregion

        #region Methods

        public void Save()
        {
            foreach (EcEmi emi in Emis)
                emi.Save();
        }

        private void LoadEmi(string emiName)
        {
            // The EMI is loaded before it is validated, because its name and description come from
            // the file.
            var emi = new EcEmi {FileName = emiName};
            emi.Load(emiName);

            if (!CanLoadEmi(emi))
            {
                LogManager.GlobalLogger.LogError(string.Format("EcEmiManager.LoadEmi('{0}')", emi.Description));
                return;
            }

            Emis.Add(emi);
        }

        public bool CanLoadEmi(EcEmi emi)
        {
            if (InternalError.AssertArgument(emi != null, "EcEmiManager.CanLoadEmi(): emi is null!")) return false;
            if (string.IsNullOrEmpty(emi.Name)) return false;
            if (string.IsNullOrEmpty(emi.Description)) return false;
            // Name and description checks use case-sensitive string.Equals, so names that differ
            // only in case both load.
            if (Emis.Any(e => e.Name.Equals(emi.Name))) return false;
            if (Emis.Any(e => e.Description.Equals(emi.Description))) return false;
            return true;
        }

        public void Load()
        {
            try
            {
                HashSet<string> emiSet = EcAppInstance.GlobalIoManager.GetEmiSet();
                // A null set leaves the current list and Mode untouched.
                if (emiSet == null)
                    return;

                // The list is cleared first, so the duplicate checks in CanLoadEmi see only the
                // EMIs from this set.
                Emis.Clear();
                foreach (string emiName in emiSet)
                    LoadEmi(emiName);

                SortEmis();

                Mode = EMode.EEnabled;
            }
            catch (Exception)
            {
                LogManager.GlobalLogger.LogError(string.Format("Couldn't load EMI's"));
            }
        }

        private void SortEmis()
        {
            List<EcEmi> emisTmpList = Emis;

            var sortStrs = new List<string>();
            foreach (EcEmi emi in emisTmpList)
                sortStrs.Add(emi.SortId == 0 ? string.Format("Z_{0}", emi.Description) : string.Format("{0}_{1}", emi.SortId, emi.Description));
            sortStrs.Sort();

            var emis = new List<EcEmi>();
            // The list is rebuilt by matching keys. Descriptions are unique after CanLoadEmi, so
            // each key matches exactly one EMI.
            foreach (string sortStr in sortStrs)
            {
                foreach (EcEmi emi in emisTmpList)
                {
                    string tmpStr = emi.SortId == 0 ? string.Format("Z_{0}", emi.Description) : string.Format("{0}_{1}", emi.SortId, emi.Description);
                    if (sortStr.Equals(tmpStr))
                        emis.Add(emi);
                }
            }
            Emis = emis;
        }

        public bool VerifyEmi(EcEmi emiToVerify)
        {
            if (InternalError.AssertArgument(emiToVerify != null, "EcEmiManager.VerifyEmi(): emiToVerify is null!")) return false;
            // An EMI without a stored hash always passes verification.
            if (string.IsNullOrEmpty(emiToVerify.Hash)) return true;
            foreach (EcEmi emi in Emis)
            {
                if (emi.Description.Equals(emiToVerify.Description))
                {
                    string hash = EcEmi.BuildHash(emi);
                    // Only the first EMI with a matching description is checked. An empty rebuilt
                    // hash passes, and so does the case where no EMI matches.
                    if (string.IsNullOrEmpty(hash)) return true;
                    return hash.Equals(emiToVerify.Hash);
                }
            }
            return true;
        }
        #endregion
    }
}
