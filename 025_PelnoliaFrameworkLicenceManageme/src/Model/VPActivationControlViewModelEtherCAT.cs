namespace Pelnolia.Framework.LicenceManagement.Model
{
    /// <summary>
    /// Activation dialog of the EtherCAT manager: writes the activation file that
    /// VPLicenceManagerEtherCAT checks.
    /// </summary>
    public class VPActivationControlViewModelEtherCAT : VPActivationControlViewModelBase
    {
        public VPActivationControlViewModelEtherCAT()
        {
            ActivationFile = "SPEED7EtherCATManager.DAT";
            SysNummerSuffix = "ECM";
        }
    }
}
