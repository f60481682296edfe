using System;

namespace EcEniEngine
{
    /// <summary>
    /// Describes the XML source being read: ESI files, the engine's own slave configuration, or an ENI.
    /// </summary>
    public class EcSerializationInfo
    {
        public enum EFileType
        {
            EEsi,
            ECustom,
            EEni
        }

        public EFileType FileType { get; set; }

        /// <summary>
        /// Name of the file being read (used in error reports).
        /// </summary>
        public string CurrentXmlSource { get; set; }

        public Version FileVersion { get; set; }

        /// <summary>
        /// Device whose engine receives the notifications.
        /// </summary>
        public EcConfigDevice DeviceConfiguration { get; set; }

        public string LanguageTag { get; set; }
    }
}
