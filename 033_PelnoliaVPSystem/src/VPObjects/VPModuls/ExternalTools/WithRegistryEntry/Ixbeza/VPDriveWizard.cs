namespace Pelnolia.VPSystem.VPObjects.VPModuls.ExternalTools.WithRegistryEntry.Ixbeza
{
    using Microsoft.Win32;

    public class VPDriveWizard : VPExternalToolsBase, IVPDriveWizard
    {
        private static IVPDriveWizard _instance;

        /// <summary>
        /// Created on first read and reused; the protected constructor keeps outside code going
        /// through here.
        /// </summary>
        public static IVPDriveWizard Instance =>
            _instance ?? (_instance = new VPDriveWizard());

        protected VPDriveWizard()
        {
        }

        /// <summary>
        /// Each read opens the key afresh; null when the key does not exist.
        /// </summary>
        private RegistryKey DriveWizardIndustrialInstallInfo =>
            Registry.LocalMachine.OpenSubKey(@"Software\Classes\DriveWizard Industrial - Trend\Shell\Open\Command");

        private RegistryKey DriveWizardPlusInstallInfo =>
            Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\.dwp\shell\Open\command");

        public override string ExternalToolProgramPath
        {
            get
            {
                // The .dwp file association wins; the Industrial entry is read only when that key
                // or its default value is missing. Both have quotes and " %1" stripped to leave the executable path.
                return DriveWizardPlusInstallInfo?.GetValue(string.Empty)?.ToString()
                                .Replace(@"""", string.Empty)
                                .Replace(@" %1", string.Empty)
                       ?? DriveWizardIndustrialInstallInfo?.GetValue(string.Empty)?.ToString()
                                .Replace(@"""", string.Empty)
                                .Replace(@" %1", string.Empty);
            }
        }

        public override string ProgramName
        {
            get { return "DriveWizard"; }
        }
    }
}
