using System.IO;
using System.Xml.Linq;

namespace EcEniEngine
{
    /// <summary>
    /// Configuration file of the ENI builder: names the ENI file (relative to the configuration
    /// file) that is written beside it from the device.
    /// </summary>
    public class EcEniBuilderConfig
    {
        private readonly EcEniDevice _device;

        private EcEniBuilderConfig(EcEniDevice device)
        {
            _device = device;
            EniFileName = "eni.xml";
        }

        /// <summary>
        /// ENI file name, relative to the configuration file.
        /// </summary>
        public string EniFileName { get; set; }

        /// <summary>
        /// Returns null when there is no device.
        /// </summary>
        public static EcEniBuilderConfig CreateConfiguration(EcEniDevice device)
        {
            return device == null ? null : new EcEniBuilderConfig(device);
        }

        /// <summary>
        /// Writes the ENI file and then the configuration file that names it.
        /// </summary>
        public bool SaveConfiguration(string fileName)
        {
            string eniPath = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(fileName)), EniFileName);
            Directory.CreateDirectory(Path.GetDirectoryName(eniPath));
            if (!_device.GenerateEni(eniPath))
            {
                return false;
            }
            new XElement("EniBuilderConfig", new XElement("EniFile", EniFileName)).Save(fileName);
            return true;
        }
    }
}
