using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;

namespace Pelnolia.Fieldbus.VPProfinet.Model
{
    /// <summary>
    /// Dieses Interface stellt ein Objekt dar, in dem die Prozessdaten eines PROFINET IO Moduls auf dem PROFINET IO Device verdrahtet sind.
    /// </summary>
    public interface IVPPnDeviceModuleIoImageSetting
    {
        /// <summary>
        /// Ein Enum welcher die Prozessdatenrichtung vom Device Modul kennzeichnet
        /// </summary>
        EVPPnDeviceModuleIoImageTypes ImageType { get; set; }

        /// <summary>
        /// Groesse dieser Prozessdaten in Bytes
        /// </summary>
        ushort ByteSize { get; }

        /// <summary>
        /// Kennzeichnet ob diese Prozesdaten vorzeichenbehaftet sind
        /// </summary>
        bool SignedFlag { get; }

        /// <summary>
        /// Gibt die Original GSDML-Datenbeschreibung fuer diese Prozessdaten an
        /// </summary>
        VPIoDataItem GsdmlDataItem { get; set; }
    }
}
