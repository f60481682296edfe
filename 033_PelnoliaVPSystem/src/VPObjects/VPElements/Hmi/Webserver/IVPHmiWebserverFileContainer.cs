/*
 * Groups webserver download objects into constant, generated and configuration lists, alongside a
 * separate downloadable sequence and license file bytes. Saving takes the item data configuration
 * and translations; loading takes the configuration and returns a bool.
 */
using System.Collections.Generic;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hmi;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPObjects.VPElements.Hmi.Webserver
{
    public interface IVPHmiWebserverFileContainer
    {
        /// <summary>
        /// gets the .const webserver files (have to be read only for the devices webserver)
        /// </summary>
        List<IVPDownloadObject> ConstWebserverFiles { get; }
        /// <summary>
        /// Settable, unlike ConstWebserverFiles, so the whole list can be replaced.
        /// </summary>
        List<IVPDownloadObject> GeneratedWebserverFiles { get; set; }
        List<IVPDownloadObject> ConfigurationWebserverFiles { get; set; }
        IEnumerable<IVPDownloadObject> DownloadableWebserverFiles { get; }
        byte[] LicenseFileStream { get; set; }
        void SaveWebserverFiles(VPItemDataConfiguration configurations, IVPHmiTranslations translations);
        bool LoadWebserverFiles(VPItemDataConfiguration dbConfigs);
    }
}
