namespace EtherCATManager.Tests
{
    using System;
    using System.Globalization;

    using Microsoft.Win32;

    using Pelnolia.Framework.LicenceManagement.BusinessLogic;
    using Pelnolia.Framework.LicenceManagement.Helper;

    using Xunit;

    public class PelnoliaFrameworkLicenceManagementTests
    {
        // Value names under which VPTrialManagerBase keeps the install date and the last use.
        private const string InstallValue = "{900F7FAC-FB8B-46E5-BA49-25138F02C249}";
        private const string UseValue = "{1002DFA0-F4AA-442B-AC9D-A8C3528BC554}";
        /// <summary>
        /// All test keys live below this root, and it is deleted after each trial test.
        /// </summary>
        private const string TestRoot = @"SOFTWARE\EtherCATManager.Tests";

        private sealed class ProductTrial : VPTrialManagerBase
        {
            public ProductTrial(string productKey) : base(productKey)
            {
            }
        }

        [Fact]
        public void EtherCatLicence_WithoutActivationLibrary_IsRefused()
        {
            var state = 0;

            // Without the activation library the check fails and sets state to -1.
            Assert.False(new VPLicenceManagerEtherCAT().CheckLicenceEtherCat(ref state));
            Assert.Equal(-1, state);
        }

        [Fact]
        public void Trial_WithoutProductKey_IsCorrupt()
        {
            // This product key is never created, so the trial reads as Currupt, and IsTrial is
            // false.
            var trial = new ProductTrial(TestRoot + @"\NotInstalled");

            Assert.Equal(VPTrialManagerBase.EVPTrialState.Currupt, trial.CheckTrial());
            Assert.False(trial.IsTrial());
        }

        [Fact]
        public void Trial_CountsDaysSinceFirstStart_AndExpiresAfterTrialTime()
        {
            const string productKey = TestRoot + @"\TrialDays";
            WithProductKey(productKey, key =>
            {
                var trial = new ProductTrial(productKey);
                Assert.Equal(VPTrialManagerBase.EVPTrialState.Trial, trial.CheckTrial());
                // A fresh key starts the trial with the full DefaultTrialTime left.
                Assert.Equal(VPTrialManagerBase.DefaultTrialTime, trial.ActualTrialTime);

                SetDate(key, InstallValue, -10);
                Assert.Equal(VPTrialManagerBase.EVPTrialState.Trial, trial.CheckTrial());
                // Ten days after install, 20 days are left. The trial therefore lasts 30 days,
                // since 30 - 10 = 20.
                Assert.Equal(20, trial.ActualTrialTime);

                SetDate(key, InstallValue, -30);
                // On day 30 the trial still holds, with 0 days left. One day later it is Expired,
                // with -1.
                Assert.True(trial.IsTrial());
                Assert.Equal(0, trial.ActualTrialTime);

                SetDate(key, InstallValue, -31);
                Assert.Equal(VPTrialManagerBase.EVPTrialState.Expired, trial.CheckTrial());
                Assert.Equal(-1, trial.ActualTrialTime);
            });
        }

        [Fact]
        public void Trial_ClockTurnedBack_StaysCorruptForGood()
        {
            const string productKey = TestRoot + @"\TrialClock";
            WithProductKey(productKey, key =>
            {
                var trial = new ProductTrial(productKey);
                Assert.True(trial.IsTrial());

                // The last use lies two days ahead: the clock was turned back since.
                SetDate(key, UseValue, 2);
                Assert.Equal(VPTrialManagerBase.EVPTrialState.Currupt, trial.CheckTrial());

                // Putting the last use back to today does not clear the state; Currupt is kept.
                SetDate(key, UseValue, 0);
                Assert.Equal(VPTrialManagerBase.EVPTrialState.Currupt, trial.CheckTrial());
            });
        }

        // The installer creates the product key; the trial manager only writes values into it.
        private static void WithProductKey(string productKey, Action<RegistryKey> test)
        {
            try
            {
                // Creating keys under HKLM needs write rights there.
                using (var key = Registry.LocalMachine.CreateSubKey(productKey))
                {
                    test(key);
                }
            }
            finally
            {
                // Removes the whole test root, not only this product key. A missing root is
                // ignored, so cleanup does not replace the test's own exception.
                Registry.LocalMachine.DeleteSubKeyTree(TestRoot, false);
            }
        }

        private static void SetDate(RegistryKey key, string valueName, int daysFromNow)
        {
            // The date is written encrypted and in invariant format, the form the test expects the
            // trial manager to read.
            new VPEncryptedRegistryAccess(key).SetValue(valueName, DateTime.Now.AddDays(daysFromNow).ToString(DateTimeFormatInfo.InvariantInfo));
        }
    }
}
