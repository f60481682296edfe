/*
 * Creates configuration files for a given HMI component; the embedded-webserver flag is optional
 * and defaults to false.
 */
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hmi.Base;

namespace Pelnolia.VPSystem.VPObjects.VPElements.Hmi.Helper
{
    public interface IVPHmiConfigFileCreator
    {
        void CreateConfigFiles(IVPHmiComponent hmiComponent, bool isEmbeddedWebserver = false);
    }
}
