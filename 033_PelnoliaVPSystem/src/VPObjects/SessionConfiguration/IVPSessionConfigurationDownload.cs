namespace Pelnolia.VPSystem.VPObjects.SessionConfiguration
{
    /// <summary>
    /// Provides an interface for download operations specific settings.
    /// </summary>
    public interface IVPSessionConfigurationDownload
    {
        /// <summary>
        /// Gets or sets a value that determines when to download to the device whether to override blocks.
        /// </summary>
        bool OverrideBlocks { get; set; }

        /// <summary>
        /// Gets or sets a value that determines when to download to the device whether to automatically compress PMM Server project.
        /// </summary>
        bool AutomaticallyCompress { get; set; }

        /// <summary>
        /// Gets or sets a value that determines when to download to the device whether to automatically delete all unused files created by the compiler.
        /// </summary>
        bool DeleteUnusedFiles { get; set; }

        /// <summary>
        /// Gets or sets a value that determines when to download to the device whether to automatically compile.
        /// </summary>
        bool AutomaticallyCompile { get; set; }
    }
}
