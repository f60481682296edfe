/*
 * Trial manager for the EtherCAT manager; it only fixes the HKLM subkey that holds its trial
 * values.
 */
namespace Pelnolia.Framework.LicenceManagement.BusinessLogic
{
    public class VPTrialManagerEtherCAT : VPTrialManagerBase
    {
        public VPTrialManagerEtherCAT()
            : base(@"SOFTWARE\Classes\Interface\{F1961CB8-0D32-4E42-887C-B62944431754}\ProxyStubClsid32\{A9F3298B-6CB2-422E-9AFA-5C806F4DED4C}")
        {           
        }
    }
}
