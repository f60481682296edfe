/*
 * Speed7 Studio trial manager; it only supplies the HKLM subkey that holds its trial values.
 */
namespace Pelnolia.Framework.LicenceManagement.BusinessLogic
{
    public class VPTrialManagerSpeed7Studio : VPTrialManagerBase
    {
        public VPTrialManagerSpeed7Studio()
            : base(@"SOFTWARE\Classes\Interface\{1D01FDEC-CD88-47C6-95A6-B6BC7843A0C6}\ProxyStubClsid32\{1CE7325D-1BC1-4DC2-99E5-6E518841FB3B}")
        { }
    }
}
