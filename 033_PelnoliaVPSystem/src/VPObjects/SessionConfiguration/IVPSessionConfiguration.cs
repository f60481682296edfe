namespace Pelnolia.VPSystem.VPObjects.SessionConfiguration
{
    /// <summary>
    /// Provides an interfacefor session configuration
    /// </summary>
    public interface IVPSessionConfiguration
    {
        /// <summary>
        /// Gets the session configuration for download operations
        /// </summary>
        IVPSessionConfigurationDownload DownloadConfiguration { get; }        
    }
}
