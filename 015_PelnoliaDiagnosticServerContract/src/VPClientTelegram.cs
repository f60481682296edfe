/*
 * Defines a plain client telegram and its keyed value dictionary. VPClientTelegram keeps Message
 * inside TelegramData rather than in a field of its own. CopyTelegramData returns a second
 * dictionary that points at the same value objects.
 */
using System;
using System.Runtime.Serialization;
using Pelnolia.Diagnostic.Server.Contract.Types.Enumeration;
using Pelnolia.Diagnostic.Server.Contract.Types.Interfaces;

namespace Pelnolia.Diagnostic.Server.Contract.Types
{
    [DataContract]
    public class VPClientTelegram : IVPTraceTelegram
    {

        #region ctor
        public VPClientTelegram()
        {
            TelegramData = new VPClientTelegramDataDictionary
            {
                { EVPDataMemberItemKeyEnum.Message, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = TypeCode.String } }
            };
        }

        #endregion

        #region [DataMembers zur Übertragung]

        [DataMember]
        public VPDiagnosticClientInfo ClientInfo { get; set; }

        [DataMember]
        public string Message
        {
            get
            {
                // Reading Message inserts an empty Message entry when the key is absent or null,
                // so a read can add a key to TelegramData.
                if (!this.TelegramData.ContainsKey(EVPDataMemberItemKeyEnum.Message) || this.TelegramData[EVPDataMemberItemKeyEnum.Message] == null) this.TelegramData[EVPDataMemberItemKeyEnum.Message] = new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = TypeCode.String };
                return this.TelegramData[EVPDataMemberItemKeyEnum.Message].GetValue<string>();
            }
            set
            {
                // Writes are dropped when TelegramData is null or has no Message key. The null
                // case occurs during deserialization, where members are set in alphabetical order
                // and Message comes before TelegramData.
                if (this.TelegramData != null && this.TelegramData.ContainsKey(EVPDataMemberItemKeyEnum.Message))
                {
                    this.TelegramData[EVPDataMemberItemKeyEnum.Message].SetValue(value);
                }
            }
        }

        [DataMember]
        public VPClientTelegramDataDictionary TelegramData { get; set; }

        #endregion

        public VPClientTelegramDataDictionary CopyTelegramData()
        {
            // The copy has its own keys, but each value is the same VPDiagnosticDataItemValue
            // instance, so SetValue on a copied entry also changes this telegram.
            return new VPClientTelegramDataDictionary(this.TelegramData);
        }
        
    }

    [CollectionDataContract(ItemName = "entry", KeyName = "key", ValueName = "value", Name = "ClientTelegramDataDictionary")]
    [KnownType(typeof(VPDiagnosticDataItemValue))]
    public class VPClientTelegramDataDictionary : System.Collections.Generic.Dictionary<EVPDataMemberItemKeyEnum, VPDiagnosticDataItemValue>
    {
        public VPClientTelegramDataDictionary() : base() { }
        public VPClientTelegramDataDictionary(VPClientTelegramDataDictionary dictionary) : base(dictionary) { }
    }
}
