/*
 * Holds download options for a session: compression, block overriding and deleting unused files
 * default to on, and automatic compilation to off.
 */
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.VPSystem.VPObjects.SessionConfiguration
{
    public class VPSessionConfigurationDownload : IVPSessionConfigurationDownload
    {
        public bool AutomaticallyCompile { get; set; }

        public bool OverrideBlocks { get; set; } = true;

        public bool AutomaticallyCompress { get; set; } = true;

        public bool DeleteUnusedFiles { get; set; } = true;
    }
}
