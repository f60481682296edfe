/*
 * Runs a registry-backed trial period. The first check stamps install and last-use dates. Later
 * checks count whole days since install against a 30-day limit and flag the product as corrupt if
 * the clock moved back. Each subclass only supplies the HKLM subkey path. CheckTrial must run
 * before any private helper, because it creates the encrypted registry accessor they all share,
 * and every non-first check that reaches the day count rewrites the last-use date.
 */
using System;
using System.Globalization;
using Microsoft.Win32;
using Pelnolia.Framework.LicenceManagement.Helper;
using Pelnolia.VPSystem.VPManagement.Logging;

namespace Pelnolia.Framework.LicenceManagement.BusinessLogic
{
    public abstract class VPTrialManagerBase
    {
        #region Enums
        public enum EVPTrialState
        {
            Trial,
            Expired,
            Currupt,
        }
        #endregion

        #region Constants
        /// <summary>
        /// Trial length in days; ActualTrialTime starts at this value and counts down.
        /// </summary>
        public const int DefaultTrialTime = 30;
        /// <summary>
        /// Sentinel that CheckFirstDate returns when no install date is stored; it is never written
        /// to the registry.
        /// </summary>
        private const string FirstValue = "{1EA0024B-EEF9-4EDE-8921-94555B250FD1}";
        /// <summary>
        /// Any non-empty value under this name makes every later CheckTrial return Currupt.
        /// </summary>
        private const string CorruptKey = "{88FE05A9-F90A-4C19-BFC3-C7A4B08E3D7A}";
        private const string InstallKey = "{900F7FAC-FB8B-46E5-BA49-25138F02C249}";
        private const string UseKey = "{1002DFA0-F4AA-442B-AC9D-A8C3528BC554}";
        #endregion

        #region Fields
        /// <summary>
        /// Replaced on every CheckTrial with an accessor over the product subkey, opened writable.
        /// </summary>
        private VPEncryptedRegistryAccess _encryptedRegistryAccess;
        private readonly string _produktKey;
        #endregion

        #region Constructor
        protected VPTrialManagerBase(string produktKey)
        {
            this._produktKey = produktKey;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Days left after the last CheckTrial. It goes negative once expired, so 40 days after
        /// install gives -10.
        /// </summary>
        public int ActualTrialTime { get; set; }
        #endregion

        #region Public

        /// <summary>
        /// Runs the full check, so it can also update the last-use date or write the corrupt flag.
        /// </summary>
        public bool IsTrial()
        {
            return CheckTrial() == EVPTrialState.Trial;
        }

        public EVPTrialState CheckTrial()
        {
            try
            {
                RegistryKey master = Registry.LocalMachine;
                master = master.OpenSubKey(_produktKey, true);
                _encryptedRegistryAccess = new VPEncryptedRegistryAccess(master);

                ActualTrialTime = DefaultTrialTime;

                // Check if key is corrupt
                if (CheckCurrupt())
                    return EVPTrialState.Currupt;

                // Check if first time
                if (CheckFirstDate() == FirstValue)
                {
                    SetFirstTimeValues();
                    return EVPTrialState.Trial;
                }

                int dayDifference = CheckDayDifference();

                // User turned date back
                if (dayDifference < 0)
                {
                    WriteBlackList();
                    // The corrupt flag was just written, so all later checks stop at CheckCurrupt.
                    return EVPTrialState.Currupt;
                }

                // Check days
                if (dayDifference >= 0 && dayDifference <= DefaultTrialTime)
                {
                    // Example: an install 12 days ago leaves 18 days. Day 30 itself still counts
                    // as Trial.
                    ActualTrialTime = DefaultTrialTime - dayDifference;
                    return EVPTrialState.Trial;
                }
          
                ActualTrialTime = DefaultTrialTime - dayDifference;
                return EVPTrialState.Expired;
            }
            catch (Exception ex)
            {
                VPLoggingFunctions.Error(this, ex);
                // Also reached when a stored date parses in neither culture, but then no corrupt
                // flag is written.
                return EVPTrialState.Currupt;
            }
        }
        #endregion

        #region Private
        /// <summary>
        /// Checks the day difference.
        /// </summary>
        /// <returns>How many days have the user used the PELNOLIA software</returns>
        private int CheckDayDifference()
        {
            DateTime now = DateTime.Now;

            string instDate = _encryptedRegistryAccess.GetValue(InstallKey);
            DateTime instDateValue;

            // Set datetime by same culture/invariant information
            try
            {
                instDateValue = DateTime.Parse(instDate, DateTimeFormatInfo.InvariantInfo);
            }
            catch (Exception)
            {
                instDateValue = DateTime.Parse(instDate, DateTimeFormatInfo.CurrentInfo);
            }

            var ts = now.Subtract(instDateValue);

            // The cast truncates toward zero, so 30.9 days counts as 30.
            int difference = (int)ts.TotalDays;

            // Check goes backwards detection
            string useDate = _encryptedRegistryAccess.GetValue(UseKey);
            DateTime useDateValue;

            // Set datetime by same culture/invariant information
            try
            {
                useDateValue = DateTime.Parse(useDate, DateTimeFormatInfo.InvariantInfo);
            }
            catch (Exception)
            {
                useDateValue = DateTime.Parse(useDate, DateTimeFormatInfo.CurrentInfo);
            }

            var tsBack = now.Subtract(useDateValue);
            // Only a clock at least one full day before the last recorded use gives a negative
            // count; half a day back truncates to 0.
            int differenceBack = (int)tsBack.TotalDays;

            // Written before returning, even when the result is -1.
            _encryptedRegistryAccess.SetValue(UseKey, now.ToString(DateTimeFormatInfo.InvariantInfo));

            return differenceBack < 0 ? -1 : difference;
        }

        /// <summary>
        /// Checks the first date.
        /// </summary>
        /// <returns></returns>
        private string CheckFirstDate()
        {
            string value = _encryptedRegistryAccess.GetValue(InstallKey);
            
            // An empty or null install value counts as a first run.
            if (string.IsNullOrEmpty(value))
                return FirstValue;
            
            return value;
        }

        /// <summary>
        /// Sets the first time values.
        /// </summary>
        private void SetFirstTimeValues()
        {
            var now = DateTime.Now;

            _encryptedRegistryAccess.SetValue(InstallKey, now.ToString(DateTimeFormatInfo.InvariantInfo));
            _encryptedRegistryAccess.SetValue(UseKey, now.ToString(DateTimeFormatInfo.InvariantInfo));
        }

        /// <summary>
        /// Checks the curropt.
        /// </summary>
        /// <returns></returns>
        private bool CheckCurrupt()
        {
            return !String.IsNullOrEmpty(_encryptedRegistryAccess.GetValue(CorruptKey));
        }

        /// <summary>
        /// Writes the black list.
        /// </summary>
        private void WriteBlackList()
        {
            _encryptedRegistryAccess.SetValue(CorruptKey, "True");
        }

        #endregion
    }
}
