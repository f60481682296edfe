using EcResources.Language;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.Configuration
{
    /// <summary>
    /// Defines the values for an ethercat configuration used by the stand-alone EtherCAT Configurator
    /// </summary>
    public interface IVPEcmEthercatConfiguration : IVPEthercatConfiguration
    {
        /// <summary>
        /// Gets or sets the high word of the S7 subnet identifier.
        /// </summary>
        int S7SubnetIdHiWord { get; set; }

        /// <summary>
        /// Gets or sets the low word of the S7 subnet identifier.
        /// </summary>
        int S7SubnetIdLoWord { get; set; }

        /// <summary>
        /// Gets or sets the PLC type.
        /// </summary>
        string PlcType { get; set; }

        /// <summary>
        /// Gets or sets the current language.
        /// </summary>
        EcLanguageItem CurrentLanguage { get; set; }

        /// <summary>
        /// Saves the configurator project under the given file name.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <returns></returns>
        bool SaveConfiguratorProjectAs(string fileName);

        /// <summary>
        /// Inits the configuration.
        /// </summary>
        /// <returns></returns>
        bool Init();

        /// <summary>
        /// Gets or sets the name of the bussystem.
        /// </summary>
        new string NameOfBussystem { get; set; }

        /// <summary>
        /// Gets or sets the number of bussystem.
        /// </summary>
        new int NumberOfBussystem { get; set; }
    }
}
