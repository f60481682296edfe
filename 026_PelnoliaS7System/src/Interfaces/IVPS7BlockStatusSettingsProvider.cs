using Pelnolia.Communication.Core.Interfaces;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// IVPS7BlockStatusSettingsProvider
    /// </summary>
    public interface IVPS7BlockStatusSettingsProvider
    {
        /// <summary>
        /// Gets or sets the block status settings <see cref="IVPBlockStatusSettings"/>.
        /// </summary>
        /// <value>
        /// The block status settings.
        /// </value>
        IVPBlockStatusSettings BlockStatusSettings { get; set; }

        /// <summary>
        /// Gets the block status settings for monitoring.
        /// </summary>
        /// <returns></returns>
        IVPBlockStatusSettings GetBlockStatusSettingsForMonitoring();
    }
}
