namespace Pelnolia.Communication.Types
{
    /// <summary>
    /// Beinhaltet Konstanten der Wcf-Services
    /// </summary>
    public struct VPWcfServiceConstants
    {
        //name of the service
        /// <summary>
        /// Name
        /// </summary>
        public const string NAME = "SPEED7 Studio Communication Service";

        //path of the log file
        /// <summary>
        /// Ordnername für Log
        /// </summary>
        public const string LOGFOLDER = "SPEED7 Studio\\Log";

        /// <summary>
        /// Log-Erweiterung
        /// </summary>
        public const string LOGEXTENSION = "log";

        /// <summary>
        /// Assemblybeschreibung
        /// </summary>
        public const string FILENAME = "PELNOLIA.VPWcfServer.WindowService.exe";

        /// <summary>
        /// DotNet-Util-Name
        /// </summary>
        public const string INSTALLUTILNAME = "installutil.exe";

        /// <summary>
        /// Trace-Eintrag 
        /// </summary>
        public const string LOGFILEENTRY = "LogFileEntry";

        /// <summary>
        /// Assbly-Eintrag
        /// </summary>
        public const string AssemblyInfoEntry = "AssemblyInfoEntry";

        /// <summary>
        /// Trace-Eintrag 
        /// </summary>
        public const string TraceEntry = "TraceEntry";

        /// <summary>
        /// Error-Eintag
        /// </summary>
        public const string ERRORENTRY = "Error";

        /// <summary>
        /// Account
        /// </summary>
        public const string ACCOUNT = "account";

        /// <summary>
        /// Server-Anwendung
        /// </summary>
        public const string SERVERFILENAME = "Pelnolia.VPWCFServer.exe";

        /// <summary>
        /// Output-Anwendung
        /// </summary>
        public const string SERVEROUTPUTFILENAME = "Pelnolia.VPWcfServerOutput.exe";

        /// <summary>
        /// Bezeichner
        /// </summary>
        public const string PIPELINENAME = "VPWcfServerOutputPipe";

        /// <summary>
        /// Name of the admin pipe, kept separate from the output pipe in PIPELINENAME.
        /// </summary>
        public const string ADMINPIPENAME = "VPWcfServerAdminPipe";

        /// <summary>
        /// Größe 
        /// </summary>
        public const int WcfTelegramMessageSize = 50000000;
    }
}
