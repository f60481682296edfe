/*
 * Holds process-wide switches as mutable public static fields, so assigning one changes behaviour
 * for every later reader. Also resolves the directory of the running assembly and reads file
 * versions. StartDirectory takes the CodeBase URI path and unescapes it, so for example %20
 * becomes a space, before taking its directory.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace EcEniEngine
{
    public class EcEniEngineDefaults
    {
        public static bool EnableXmlSlaveSupport = true;
        public static bool EnableGatewayMasters = true;
        public static bool IndentXmlFiles = false;
        public static bool EnableAutoRenamingDuplicateVariables = true;
        public static bool ProcessSlavesWithValidEsiInfo = true;
        public static bool WriteVersionStringToEni = false;
        public static bool EnableNiSlotSlavePatch = true;
        public static bool EnableOmronSlavesPatch = true;
        public static bool EnableBeckhoffSlavesPatch = false;
        public static bool EnableSmartNumberToStringConversion = true;
        public static bool AddDcCommandsBeforeProcessDataCommands = false;
        public static bool DisableAoeInEni = false;
        public static bool DisableMergeMdpProfileOnRequrest = false;

        public static string StartDirectory
        {
            get
            {
                var uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
                return Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
            }
        }

        public static string ExecutableVersionString
        {
            get { return GetFileVersion(Assembly.GetEntryAssembly()); }
        }

        public static string AssemblyVersionString
        {
            get { return GetFileVersion(Assembly.GetExecutingAssembly()); }
        }

        /// <summary>
        /// Returns an empty string when the assembly is null, which GetEntryAssembly can yield when
        /// called from unmanaged code, or when it has no AssemblyFileVersionAttribute.
        /// </summary>
        private static string GetFileVersion(Assembly assembly)
        {
            if (assembly == null)
            {
                return "";
            }

            var att = (AssemblyFileVersionAttribute)
                assembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false).FirstOrDefault();
            if (att != null)
            {
                return att.Version;
            }
            return "";
        }
    }
}
