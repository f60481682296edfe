/*
 * Finds the DriveWizard Trend executable from the default value of its shell open-command key
 * under HKEY_LOCAL_MACHINE. Quotes are removed first and then " %1", so a value of "C:\a.exe" "%1"
 * becomes C:\a.exe. The result is null when the key or value is missing.
 */
namespace Pelnolia.VPSystem.VPObjects.VPModuls.ExternalTools.WithRegistryEntry.Ixbeza
{
    using Microsoft.Win32;

    public class VPDriveWizardTrend : VPExternalToolsBase, IVPDriveWizard
    {
        private static IVPDriveWizard _instance;

        public static IVPDriveWizard Instance =>
            _instance ?? (_instance = new VPDriveWizardTrend());

        private RegistryKey DriveWizardTrendInstallInfo =>
            Registry.LocalMachine.OpenSubKey(@"Software\Classes\DriveWizard - Trend\Shell\Open\Command");

        public override string ExternalToolProgramPath =>
            DriveWizardTrendInstallInfo?.GetValue(string.Empty)?.ToString()
                                       .Replace(@"""", string.Empty)
                                       .Replace(@" %1", string.Empty);

        public override string ProgramName
        {
            get { return "DriveWizard"; }
        }
    }
}
