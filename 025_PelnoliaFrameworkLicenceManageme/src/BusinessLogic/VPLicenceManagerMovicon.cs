/*
 * Marks or clears a Movicon licence as an encrypted LicenceType value under a fixed HKLM registry
 * subkey. VPTrialManagerMovicon keeps its trial dates under that same subkey.
 */
using Microsoft.Win32;
using System;
using Pelnolia.Framework.LicenceManagement.Helper;
using Pelnolia.VPSystem.VPManagement.Logging;

namespace Pelnolia.Framework.LicenceManagement.BusinessLogic
{
    public class VPLicenceManagerMovicon : VPLicenceManagerBase
    {
        private const string RegistryKeyMoviconRoot = @"SOFTWARE\Classes\Interface\{AD6C8AB2-EEA7-4DBD-AF00-397E9310CD4E}";
        private const string RegistryKeyRoot = @"SOFTWARE\Classes\Interface\{AD6C8AB2-EEA7-4DBD-AF00-397E9310CD4E}\ProxyStubClsid32\{47FA6DDE-DAE7-4D61-95E1-46821E810730}";

        public void UpdateLicence(bool state)
        {
            try
            {
                // Opened writable. If the subkey is missing, nothing is written and nothing is
                // logged.
                var key = Registry.LocalMachine.OpenSubKey(RegistryKeyRoot, true);
                if (key != null)
                {
                    try
                    {
                        var reg = new VPEncryptedRegistryAccess(key);

                        // true stores the text "Standard"; false removes the LicenceType value.
                        if (state)
                            reg.SetValue("LicenceType", EVPMoviconLicenceTypes.Standard.ToString());
                        else
                            reg.DeleteValue("LicenceType");
                    }
                    finally
                    {
                        // Closed in finally, so the handle is released even when the encrypted
                        // write throws.
                        key.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                VPLoggingFunctions.Error(this, ex);
            }
        }

        public override void UpdateLicence()
        {
            UpdateLicence(true);
        }

        public override bool IsLicenceOk
        {
            get
            {
                // Only the subkey's existence is tested and the LicenceType value is not read, so
                // after UpdateLicence(false) this still returns true.
                if (Registry.LocalMachine.OpenSubKey(RegistryKeyRoot) != null)
                    return true;
                return false;
            }
        }
    }
}
