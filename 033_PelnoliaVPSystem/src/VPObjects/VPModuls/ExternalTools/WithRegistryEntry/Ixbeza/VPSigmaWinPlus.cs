/*
 * Finds the SigmaWinPlus executable. It first reads the default value of the SWPPFiles
 * open-command key and removes "%1" and quotes. When that gives nothing, it builds the path from
 * the InstDirPath install value plus a fixed Bin subpath. The result is an empty string, never
 * null, when neither registry source gives a path.
 */
namespace Pelnolia.VPSystem.VPObjects.VPModuls.ExternalTools.WithRegistryEntry.Ixbeza
{
    using Microsoft.Win32;

    public class VPSigmaWinPlus : VPExternalToolsBase, IVPSigmaWinPlus
    {
        private static IVPSigmaWinPlus _instance;

        public static IVPSigmaWinPlus Instance =>
            _instance ?? (_instance = new VPSigmaWinPlus());

        protected VPSigmaWinPlus()
        {
        }

        private RegistryKey SigmaWinPlusInstallInfo =>
            Registry.LocalMachine.OpenSubKey(@"Software\IXBEZA electric corp.\SigmaIDE\SigmaWinPlus\SigmaSw\InstallInfo");

        private RegistryKey SwPlusPath =>
            Registry.LocalMachine.OpenSubKey(@"Software\Classes\SWPPFiles\shell\Open\command");

        public override string ExternalToolProgramPath
        {
            get
            {
                var path = (string)SwPlusPath?.GetValue(null);
                path = path?.Replace("%1", "").Replace("\"", "");
                // Catches a missing key, a missing value, and a value that held nothing but quotes
                // and "%1".
                if (string.IsNullOrEmpty(path))
                {
                    // An empty or missing install directory leaves path as it was, null or empty,
                    // which the return then turns into an empty string.
                    var installDir = (string)SigmaWinPlusInstallInfo?.GetValue("InstDirPath");
                    if (!string.IsNullOrEmpty(installDir))
                    {
                        path = installDir + @"\SigmaSw\Bin\SigmaWinPlus.exe";
                    }
                }

                return path ?? string.Empty;
            }
        }

        public override string ProgramName
        {
            get { return "SigmaWinPlus"; }
        }
    }
}
