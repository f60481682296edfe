using System;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;
using Pelnolia.Framework.LicenceManagement.Helper;
using Pelnolia.Framework.LicenceManagement.Languages;
using Pelnolia.Framework.LicenceManagement.Model;
using Pelnolia.Framework.LicenceManagement.UI;
using Pelnolia.VPSystem.Security;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement.Toggle;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.Framework.LicenceManagement.BusinessLogic
{
    public class VPLicenceManagerSpeed7Studio : VPLicenceManagerBase, IVPLicenceManagerSpeed7Studio
    {
        #region Fields
        /// <summary>
        /// Starts true. Set to false when the licence is valid or when the dialog closes with a
        /// non-offline result. UpdateLicence runs again only while it is false after the dialog.
        /// </summary>
        public bool UserClosedForm = true;

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>The error message.</value>
        protected string ErrorMessage { get; set; }
        #endregion

        #region Properties
        /// <summary>
        /// Gets a value indicating whether this instance is licence ok.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is licence ok; otherwise, <c>false</c>.
        /// </value>
        public override bool IsLicenceOk
        {
            // When the app starts in tool mode a licensefile check is not required
            get {return VPBindingManager.Instance.StartupArgumentManager.IsToolMode || CheckLicenceFile() == 0;}
        }

        /// <summary>
        /// Gets the activation result.
        /// </summary>
        /// <value>
        /// The activation result.
        /// </value>
        public EVPActivationState ActivationResult { get; private set; }
        #endregion

        #region Public

        /// <summary>
        /// Updates the licence.
        /// </summary>
        /// <exception cref="System.Exception"></exception>
        public override void UpdateLicence()
        {
            // -1 means CheckLicenceFile threw, 0 means licensed and 1 to 5 select the messages
            // below. Any other value is handled as no key found.
            var state = CheckLicenceFile();
            VPLoggingFunctions.Info(null, VPFrameworkLicenseLanguageManager.Instance.GetText((uint)EVPFrameworkLicenseMessageCodes.Licensing));

            if (state == -1)
            {
                VPLoggingFunctions.Error(null, string.Format("LicenceManagement: {0}", ErrorMessage));

                // Throws with no message; the detail exists only in the log and in ErrorMessage.
                throw new Exception();
            }

            ErrorMessage = VPFrameworkLicenseLanguageManager.Instance.GetText((uint)EVPFrameworkLicenseMessageCodes.NoActivationKeyFound);
            // Every recheck re-enters this method, so the dialog keeps reappearing until state is
            // 0 or the user closes the window directly.
            switch (state)
            {
                case 0:
                    ErrorMessage = VPFrameworkLicenseLanguageManager.Instance.GetText((uint)EVPFrameworkLicenseMessageCodes.Licensing);
                    // Lets callers see the licence as valid without the dialog being shown.
                    UserClosedForm = false;
                    return;
                case 1:
                    ErrorMessage = VPFrameworkLicenseLanguageManager.Instance.GetText((uint)EVPFrameworkLicenseMessageCodes.WrongActivationKeyFound);
                    MessageBox.Show(ErrorMessage);
                    break;
                case 2:
                    ErrorMessage = VPFrameworkLicenseLanguageManager.Instance.GetText((uint)EVPFrameworkLicenseMessageCodes.NoActivationNumberFound);
                    MessageBox.Show(ErrorMessage);
                    break;
                case 3:
                    ErrorMessage = VPFrameworkLicenseLanguageManager.Instance.GetText((uint)EVPFrameworkLicenseMessageCodes.NoSerialNumberFound);
                    MessageBox.Show(ErrorMessage);
                    break;
                case 4:
                    ErrorMessage = VPFrameworkLicenseLanguageManager.Instance.GetText((uint)EVPFrameworkLicenseMessageCodes.DemoActivationExpired);
                    MessageBox.Show(ErrorMessage);
                    break;
                // Codes 5 and unknown values show no message box; the dialog opens directly.
                case 5:
                    ErrorMessage = VPFrameworkLicenseLanguageManager.Instance.GetText((uint)EVPFrameworkLicenseMessageCodes.NoActivationKeyFound);
                    break;
                default:
                    ErrorMessage = VPFrameworkLicenseLanguageManager.Instance.GetText((uint)EVPFrameworkLicenseMessageCodes.NoActivationKeyFound);
                    break;
            }

            // Start the activation dialog
            StartActivationWindow();

            // The dialog was closed after an activation attempt, so check licence again
            if (!UserClosedForm)
                UpdateLicence();
        }

        /// <summary>
        /// Checks the licence file.
        /// </summary>
        /// <returns>int</returns>
        private int CheckLicenceFile()
        {
            try
            {
                var path = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);

                // Check if this assembly is licensed
                ushort avail;
                // A zero result is accepted as it is. Otherwise the DAT file check can still turn
                // it into 0; a nonzero DAT result returns the first state, not stateTwo.
                var state = VPActivationWrapper._WS7COMPI_CommandAvailable(path, out avail);
                if (state != 0)
                {
                    //Check which activation key has been used. Only check if a valid activation key has been found.
                    var serialReturnSecond = new StringBuilder(10000);
                    var stateTwo = VPActivationWrapper.IsAppActivated(path, Path.Combine(VPActivationWrapper.GetFullPathActivationFolder(), "Speed7Studio.DAT"), serialReturnSecond);
                    if (stateTwo == 0)
                    {
                        return stateTwo;
                    }
                }
                return state;
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                // -1 makes UpdateLicence log ErrorMessage and throw instead of opening the dialog.
                return -1;
            }
        }

        /// <summary>
        /// Starts the activation window.
        /// </summary>
        public virtual void StartActivationWindow()
        {
            // Reset so that a window closed without raising CloseRequested reads as Abort.
            ActivationResult = EVPActivationState.Abort;

            var window = CreateActivationWindow();
            window.ShowDialog();
        }

        protected virtual VPActivationControlViewModelBase CreateViewModel()
        {
            return new VPActivationControlModelSpeed7Studio();
        }

        /// <summary>
        /// Creates the activation window.
        /// </summary>
        /// <returns></returns>
        public Window CreateActivationWindow()
        {
            // Reset before each dialog so that only a CloseRequested with a non-offline result can
            // clear it.
            UserClosedForm = true;
            var viewModel = CreateViewModel();
            var activationControl = new VPActivationControl(viewModel);
            // Window size includes its frame, so 16 is added to keep the control at its own size.
            var window = new Window
            {
                Title = VPFrameworkLicenseLanguageManager.Instance.GetText((uint)EVPFrameworkLicenseMessageCodes.MoviconActivation),
                Content = activationControl,
                ResizeMode = ResizeMode.NoResize,
                Width = activationControl.Width + 16,
                Height = activationControl.Height + 16,
                Icon = new BitmapImage(new Uri("pack://application:,,,/Pelnolia.Icons;component/Application/PELNOLIA_256px.png", UriKind.Absolute))
            };

            viewModel.CloseRequested += 
                (sender, e) =>
                {
                    // If the event msg is the expected type set the result to on of the three states
                    if(e is VPActivationEventArgs)
                        ActivationResult = (e as VPActivationEventArgs).Status;

                    // ActivateOffline keeps the window open and leaves UserClosedForm true. Abort
                    // and Activate both close it and trigger a licence recheck.
                    if (ActivationResult != EVPActivationState.ActivateOffline)
                    {
                        window.Close();
                        UserClosedForm = false;
                    }
                };

            return window;
        }

        /// <summary>
        /// Retrieves if license type of SW7 Studio
        /// </summary>
        /// <returns>Type of license of SW7 Studio</returns>
        public EVPLicenseType GetLicenseType()
        {
            // With no startup argument manager the result is Invalid, before tool mode is checked.
            if(VPBindingManager.Instance.StartupArgumentManager == null)
                return EVPLicenseType.Invalid;
            // When the app is started in toolmode it is considered to use a full version with all available features
            if (VPBindingManager.Instance.StartupArgumentManager.IsToolMode)
                return EVPLicenseType.Professional;

            var licenseKey = VPCryptoExtension.ConvertToUnsecureString(GetLicenseKey());
            // The key must have exactly seven dash-separated parts, and the sixth holds the type
            // number. For example, A-B-C-D-E-3-G gives (EVPLicenseType)3. The number is cast
            // without checking that it is a defined member.
            var keyParts = licenseKey.Split('-');
            if (keyParts.Length != 7)
                return EVPLicenseType.Invalid;

            var keyRessourceNo = keyParts[keyParts.Length - 2];
            int licenceType;
            return !int.TryParse(keyRessourceNo, out licenceType) ? EVPLicenseType.Invalid : (EVPLicenseType)licenceType;
        }

        /// <summary>
        /// Gets the licence key.
        /// </summary>
        /// <returns>The year and ressourceNumber contains the actual license type.</returns>
        public SecureString GetLicenseKey()
        {
            var path = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            // Native code writes the serial into this 10000-character buffer. On a nonzero result
            // an empty SecureString is returned, which GetLicenseType rejects as Invalid.
            var serialReturnSecond = new StringBuilder(10000);
            var stateTwo = VPActivationWrapper.IsAppActivated(path, Path.Combine(VPActivationWrapper.GetFullPathActivationFolder(), "Speed7Studio.DAT"), serialReturnSecond);
            return stateTwo != 0 ? new SecureString() : VPCryptoExtension.ConvertToSecureString(serialReturnSecond.ToString());
        }

        /// <summary>
        /// Backups the license file.
        /// </summary>
        public void BackupLicenseFile()
        {
            try
            {
                // Overwrites any earlier backup; if the DAT file is missing, the old backup stays
                // in place.
                var activationFile = Path.Combine(VPActivationWrapper.GetFullPathActivationFolder(), "Speed7Studio.DAT");
                if (File.Exists(activationFile))
                    File.Copy(activationFile, Path.Combine(VPActivationWrapper.GetFullPathActivationFolder(), "Speed7Studio.bkp"), true);
            }
            catch (Exception ex)
            {
                VPLoggingFunctions.Error(this, ex.Message);
            }
        }

        /// <summary>
        /// Restores the license file.
        /// </summary>
        public void RestoreLicenseFile()
        {
            try
            {
                // Overwrites the current activation file with the backup. Errors are logged, not
                // thrown.
                var backupActivationFile = Path.Combine(VPActivationWrapper.GetFullPathActivationFolder(), "Speed7Studio.bkp");
                if (File.Exists(backupActivationFile))
                    File.Copy(backupActivationFile, Path.Combine(VPActivationWrapper.GetFullPathActivationFolder(), "Speed7Studio.DAT"), true);
            }
            catch (Exception ex)
            {
                VPLoggingFunctions.Error(this, ex.Message);
            }
         }
        #endregion
    }
}
