/*
 * Serves as the base for the trace telegram types in its known-type list. Each derived constructor
 * sets TelegramType and replaces TelegramData with its own key set, and the base exposes Message
 * as a view onto that dictionary's Message entry. The known-type list lets a member or parameter
 * declared as VPDiagnosticTraceTelegram carry any listed subclass through DataContractSerializer.
 */
using System;
using System.Runtime.Serialization;
using Pelnolia.Diagnostic.Server.Contract.Types.Controller;
using Pelnolia.Diagnostic.Server.Contract.Types.Enumeration;
using Pelnolia.Diagnostic.Server.Contract.Types.Interfaces;
using Pelnolia.Diagnostic.Server.Contract.Types.Server;
using Pelnolia.VPSystem.VPTypes;

namespace Pelnolia.Diagnostic.Server.Contract.Types
{
    [DataContract]
    [KnownType(typeof(VPDiagnosticComSrvRuntimeData))]
    [KnownType(typeof(VPDiagnosticComSrvDeviceTelegram))]
    [KnownType(typeof(VPDiagnosticTraceComSrvClientTelegram))]
    [KnownType(typeof(VPDiagnosticTraceComSrvJobTelegram))]
    [KnownType(typeof(VPDiagnosticTraceComSrvTelegramRequestTelegram))]
    [KnownType(typeof(VPDiagnosticTraceComSrvTelegramAnswerTelegram))]

    [KnownType(typeof(VPDiagnosticTraceComControllerTelegramRequestTelegram))]
    [KnownType(typeof(VPDiagnosticTraceComControllerTelegramAnswerTelegram))]
    [KnownType(typeof(VPDiagnosticTraceComControllerRuntimeTelegram))]

    [KnownType(typeof(VPDiagnosticTraceComUserDefinedTelegram))]

    public class VPDiagnosticTraceTelegram : IVPDiagnosticTraceTelegram
    {
        #region ctor

        /// <summary>
        /// The constructor is protected, so only derived telegrams are created. The empty
        /// dictionary keeps TelegramData non-null until a subclass replaces it.
        /// </summary>
        protected VPDiagnosticTraceTelegram()
        {
            TelegramData = new VPClientTelegramDataDictionary();

        }
        #endregion

        #region [DataMembers zur Übertragung]

        [DataMember]
        public VPDiagnosticClientInfo ClientInfo { get; set; }

        [DataMember]
        public EVPTelegramTypeEnum TelegramType { get; set; }

        [DataMember]
        public string Message
        {
            get
            {
                // A read inserts an empty string entry when the Message entry is missing or null.
                // During serialization Message is read before TelegramData, so the inserted entry
                // is sent as well.
                if (!this.TelegramData.ContainsKey(EVPDataMemberItemKeyEnum.Message) || this.TelegramData[EVPDataMemberItemKeyEnum.Message] == null) this.TelegramData[EVPDataMemberItemKeyEnum.Message] = new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = TypeCode.String };
                return this.TelegramData[EVPDataMemberItemKeyEnum.Message].GetValue<string>();
            }
            set
            {
                // The null test covers deserialization, where no constructor runs and Message is
                // set before TelegramData. The Message value then arrives again inside
                // TelegramData.
                if (this.TelegramData != null && this.TelegramData.ContainsKey(EVPDataMemberItemKeyEnum.Message))
                {
                    this.TelegramData[EVPDataMemberItemKeyEnum.Message].SetValue<string>(value);
                }
            }
        }

        [DataMember]
        public VPClientTelegramDataDictionary TelegramData { get; set; }

        #endregion

        public VPClientTelegramDataDictionary CopyTelegramData()
        {
            return new VPClientTelegramDataDictionary(this.TelegramData);
        }

    }
}
