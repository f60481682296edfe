namespace Pelnolia.Framework.LicenceManagement.Model
{
    /// <summary>
    /// Activation dialog of SPEED7 Studio: writes the activation file that
    /// VPLicenceManagerSpeed7Studio checks.
    /// </summary>
    public class VPActivationControlModelSpeed7Studio : VPActivationControlViewModelBase
    {
        public VPActivationControlModelSpeed7Studio()
        {
            ActivationFile = "Speed7Studio.DAT";
            SysNummerSuffix = "S7S";
        }
    }
}
