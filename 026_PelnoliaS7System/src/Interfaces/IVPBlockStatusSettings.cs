/*
 * Declares display settings for block status. LinkResult and StateBit are plain flags. Show flags
 * cover the state word, standard register, second accumulator, both address registers, indirect
 * address and both data block registers, and each of these except the indirect address has its own
 * EVPBlockStatusValueDisplayFormat; a margin alignment completes the set. A second interface
 * stores such settings as an XElement and reads them back.
 */
using Pelnolia.S7System.Types;

namespace Pelnolia.S7System.Interfaces
{
    public interface IVPBlockStatusSettings
    {
        bool LinkResult { get; set; }

        bool StateBit { get; set; }

        bool ShowStateWord { get; set; }

        EVPBlockStatusValueDisplayFormat StateWordDisplayFormat { get; set; }

        bool ShowStandardRegister { get; set; }

        EVPBlockStatusValueDisplayFormat StandardRegisterDisplayFormat { get; set; }

        bool ShowAccumulator2 { get; set; }

        EVPBlockStatusValueDisplayFormat Accumulator2DisplayFormat { get; set; }

        bool ShowAddressRegister1 { get; set; }

        EVPBlockStatusValueDisplayFormat AddressRegister1DisplayFormat { get; set; }

        bool ShowAddressRegister2 { get; set; }

        EVPBlockStatusValueDisplayFormat AddressRegister2DisplayFormat { get; set; }

        bool ShowIndirectAddress { get; set; }

        bool ShowDataBlockRegister1 { get; set; }

        EVPBlockStatusValueDisplayFormat DataBlockRegister1DisplayFormat { get; set; }

        bool ShowDataBlockRegister2 { get; set; }

        EVPBlockStatusValueDisplayFormat DataBlockRegister2DisplayFormat { get; set; }

        EVPBlockStatusMarginAlignment MarginAlignment { get; set; }

        /// <summary>
        /// CopyTo writes into an existing target, while Clone returns a separate instance.
        /// </summary>
        void CopyTo(IVPBlockStatusSettings target);

        IVPBlockStatusSettings Clone();
    }
    public interface IVPBlockStatusSettingsXmlRepository
    {
        System.Xml.Linq.XElement Store(IVPBlockStatusSettings blockStatusSettings);

        /// <summary>
        /// The new() constraint lets Get construct a TResult, but the declared return type is still
        /// the interface.
        /// </summary>
        IVPBlockStatusSettings Get<TResult>(System.Xml.Linq.XElement element) where TResult : IVPBlockStatusSettings, new();
    }
}
