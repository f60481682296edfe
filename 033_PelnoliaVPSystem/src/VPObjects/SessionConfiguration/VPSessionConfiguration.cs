/*
 * Holds the session settings, which consist only of download settings created once with their
 * defaults.
 */
namespace Pelnolia.VPSystem.VPObjects.SessionConfiguration
{
    public class VPSessionConfiguration : IVPSessionConfiguration
    {
        public IVPSessionConfigurationDownload DownloadConfiguration { get; } = new VPSessionConfigurationDownload();
    }
}
