/*
 * Exposes the embedded configuration resources as byte arrays under shorter names, forwarding each
 * property read to ConfigurationResources; Controller maps to CompilerController and KeyWords to
 * Step7KeyWords.
 */
using EmbeddedResources;

namespace Pelnolia.VPSystem.VPConfiguration
{
    public static class VPConfigFiles
    {
        public static byte[] Commands => ConfigurationResources.Commands;
        public static byte[] Compiler => ConfigurationResources.Compiler;
        public static byte[] Controller => ConfigurationResources.CompilerController;
        public static byte[] DataSource => ConfigurationResources.DataConnection;
        public static byte[] FrameworkInfo => ConfigurationResources.FrameworkInfo;
        public static byte[] Syntax => ConfigurationResources.Syntax;
        public static byte[] KeyWords => ConfigurationResources.Step7KeyWords;
    }
}
