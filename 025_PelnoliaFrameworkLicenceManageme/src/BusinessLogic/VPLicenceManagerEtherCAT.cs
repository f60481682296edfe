/*
 * Checks the EtherCAT manager licence through the native activation library and reuses the Speed7
 * Studio manager's activation window with an EtherCAT view model. The plain UpdateLicence entry
 * point is blocked. Callers use CheckLicenceEtherCat instead, which reports its outcome both as a
 * bool and through the ref state code.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Pelnolia.Framework.LicenceManagement.Helper;
using Pelnolia.Framework.LicenceManagement.Model;

namespace Pelnolia.Framework.LicenceManagement.BusinessLogic
{
    public class VPLicenceManagerEtherCAT : VPLicenceManagerSpeed7Studio
    {
        /// <summary>
        /// Always throws, so the inherited dialog-and-recheck loop of UpdateLicence never runs for
        /// EtherCAT.
        /// </summary>
        public override void UpdateLicence()
        {
            throw new NotImplementedException("Not supported for EtherCat Licensing. Use CheckLicenceEtherCatManager(ref int state) instead");
        }

        /// <summary>
        /// The inherited CreateActivationWindow calls this, so the shared dialog hosts EtherCAT
        /// activation.
        /// </summary>
        protected override VPActivationControlViewModelBase CreateViewModel()
        {
            return new VPActivationControlViewModelEtherCAT();
        }

        /// <summary>
        /// Checks if the license file for EtherCAT manager exists
        /// </summary>
        /// <param name="state">status of the check</param>
        /// <returns>Returns true if license found</returns>
        public bool CheckLicenceEtherCat(ref int state)
        {
            try
            {
                var path = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
                ushort numReturn;
                state = VPActivationWrapper._WS7COMPI_CommandAvailable2(path, out numReturn);
                // A non-zero first result is checked again against SPEED7EtherCATManager.DAT in
                // the activation folder, and a 0 from that check replaces the first code.
                if (state != 0)
                {
                    var serialReturnSecond = new StringBuilder(10000);
                    if (VPActivationWrapper.IsAppActivated(path, Path.Combine(VPActivationWrapper.GetFullPathActivationFolder(), "SPEED7EtherCATManager.DAT"), serialReturnSecond) == 0)
                        state = 0;
                }

                if (state == 0) 
                    return true;

                // If Development.txt exists in the application folder, accept it instead of stopping
                if (!string.IsNullOrEmpty(path) && File.Exists(Path.Combine(path, "Development.txt")))
                {
                    // int.MaxValue marks a pass through Development.txt. A real licence gives 0
                    // and an exception gives -1.
                    state = int.MaxValue;
                    return true;
                }
            }
            catch (Exception ex)
            {
                state = -1;
                ErrorMessage = ex.Message;
            }
            return false;
        }
    }    
}
