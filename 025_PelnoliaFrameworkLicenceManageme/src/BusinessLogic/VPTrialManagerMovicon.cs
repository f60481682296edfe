/*
 * Movicon trial manager using the same HKLM subkey where VPLicenceManagerMovicon stores its
 * licence value.
 */
namespace Pelnolia.Framework.LicenceManagement.BusinessLogic
{
    public class VPTrialManagerMovicon : VPTrialManagerBase
    {
        public VPTrialManagerMovicon()
            : base(@"SOFTWARE\Classes\Interface\{AD6C8AB2-EEA7-4DBD-AF00-397E9310CD4E}\ProxyStubClsid32\{47FA6DDE-DAE7-4D61-95E1-46821E810730}")
        { }
    }
}
