// Stand-in: the program's configuration files (*.vpc) are encrypted, hidden data. This build
// writes no decoder for them, so such a file is reported and left unloaded.
using System.Xml.Linq;
using Pelnolia.VPSystem.VPManagement.Logging;

namespace EmbeddedResources
{
    /// <summary>
    /// Loads an encrypted configuration file as an XML document.
    /// </summary>
    internal static class EncryptedConfigLoader
    {
        /// <summary>
        /// Returns null, as for a file that cannot be read, so the configuration stays empty.
        /// </summary>
        internal static XDocument VPDecryptLoadXDocument(object sender, string configFilePath, string key)
        {
            VPLoggingFunctions.Info(sender, "Encrypted configuration not loaded (no decoder in this build): " + configFilePath);
            return null;
        }
    }
}
