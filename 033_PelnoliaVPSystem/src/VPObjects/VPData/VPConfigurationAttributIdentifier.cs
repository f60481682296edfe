/*
 * Holds the string keys that name configuration attributes, as const fields of one static class
 * grouped by topic. The topics are communication settings, block and code data, hardware slots and
 * addresses, monitoring and cross-reference state, OPC UA endpoint, policy, certificate and user
 * settings, and a few UI flags. Because the fields are const, their values are compiled into every
 * assembly that references them, so a changed value reaches callers only after they are rebuilt.
 * Several values repeat keys of VPValueAttributIdentifier, such as "name", "version", "comment",
 * "author" and "base_link".
 */
namespace Pelnolia.VPSystem.VPObjects.VPData
{
    /// <summary>
    ///     Verfügbare Attribut Identifier für Configurations
    /// </summary>
    public static class VPConfigurationAttributIdentifier
    {
        //*** Configuration ***
        public const string COMMUNICATION_SETTINGS = "commuicationSettings";
        public const string COMMUNICATION_SETTINGS_ADAPTERADDRESS = "adapterMacAddress";
        public const string COMMUNICATION_SETTINGS_ACTIVE_INTERFACE = "activeInterface";
        public const string COMMUNICATION_SETTINGS_IS_ACTIVE_INTERFACE_SIMULATION = "isSimulation";
        public const string COMMUNICATION_SETTINGS_IS_INTERFACE_SIMULATION = "isSimulationInterface";
        public const string COMMUNICATION_SETTINGS_PC_INTERFACE = "pcInterface";
        /// <summary>
        /// The value is the bare "type" rather than a prefixed name, so the string alone does not
        /// tell it apart from other attributes named "type", such as
        /// VPValueAttributIdentifier.TYPE.
        /// </summary>
        public const string COMMUNICATION_SETTING_PC_INTERFACE_TYPE = "type";

        public const string COMMENT = "comment";
        /// <summary>
        /// The six creation and modification keys from here on are marked obsolete without the
        /// error flag, so existing references still build, with a warning. Their strings are
        /// identical to the non-obsolete keys of the same names in VPValueAttributIdentifier.
        /// </summary>
        [System.Obsolete("CreationTime is no longer stored in Configurations. Use Definitions and VPDefinitionAttributIdentifier.CREATIONTIME.")]
        public const string CREATIONTIME = "creationtime";
        [System.Obsolete("ModificationTime is no longer stored in Configurations. Use Definitions and VPDefinitionAttributIdentifier.MODIFICATIONTIME.")]
        public const string MODIFICATIONTIME = "modificationtime";
        [System.Obsolete("CreationUser is no longer stored in Configurations. Use Definitions and VPDefinitionAttributIdentifier.CREATIONUSER.")]
        public const string CREATIONUSER = "creationUser";
        [System.Obsolete("CreationUserId is no longer stored in Configurations. Use Definitions and VPDefinitionAttributIdentifier.CREATIONUSERID.")]
        public const string CREATIONUSERID = "creationUserid";
        [System.Obsolete("ModificationUser is no longer stored in Configurations. Use Definitions and VPDefinitionAttributIdentifier.MODIFICATIONUSER.")]
        public const string MODIFICATIONUSER = "modificationUser";
        [System.Obsolete("ModificationUserId is no longer stored in Configurations. Use Definitions and VPDefinitionAttributIdentifier.MODIFICATIONUSERID.")]
        public const string MODIFICATIONUSERID = "modificationUserid";
        public const string AVAILABLESLOTS = "availableSlots";
        public const string DOCUMENT_CONTENT = "content";
        public const string FILEPATH = "filePath";
        public const string INSTANZNO = "instanzNo";
        public const string ITEMGUID = "itemGuid";
        /// <summary>
        /// SLOTNO and SLOTNUMBER are separate keys whose values differ in wording and case,
        /// "slotNo" against "SlotNumber"; under an ordinal comparison neither matches the other.
        /// </summary>
        public const string SLOTNO = "slotNo";
        public const string SLOTNUMBER = "SlotNumber";
        public const string NAME = "name";
        public const string RACKNO = "rackNo";
        public const string SLAVES = "slaves";
        public const string SYNTAX = "syntax";
        public const string SYNTAXLANG = "syntaxLang";
        public const string TYPECODE = "typeCode";
        public const string SYNTAX_OF_LAST_BLOCK_ADDED = "syntaxOfLastBlockAdded";
        public const string TYPE_OF_LAST_BLOCK_ADDED = "typeOfLastBlockAdded";
        public const string TITLE = "title";
        public const string VERSION = "version";
        public const string AUTHOR = "author";
        public const string FAMILY = "family";
        public const string HISTORY = "history";
        public const string VARIABLES = "variables";
        public const string AWLCODE = "awlCode";
        public const string SCLCODE = "sclCode";
        public const string GRAPHICALCODE = "graphicalCode";
        public const string ASCIISTREAM = "asciiStream";
        /// <summary>
        /// Member name and value differ here, "binaryStream" for BYTESTREAM, and in several other
        /// places, such as "childModulNo", "connectedPlc" and "countOfLocalModuls". When matching
        /// stored keys, use the value, not the member name.
        /// </summary>
        public const string BYTESTREAM = "binaryStream";
        public const string HEADERTIMESTAMP = "headerTimestamp";
        public const string CODETIMESTAMP = "codeTimestamp";
        public const string CODEDOCUMENT_NOTES = "notes";
        public const string FBINSTANCE_REFERENCE = "fbinstance";
        public const string IEC_NUMBER = "iecBlockNumber";
        public const string MEMORYUSAGEBEHAVIOUR = "memoryUsageBehavior";
        public const string MONITORING_REQUESTINFO = "monitoringRequest";
        public const string MONITORING_CALLINGINFO = "monitoringCalling";
        public const string MONITORING_LOCAL_SETTINGS = "monitoringHasLocalSettings";
        public const string MONITORING_CACHE_SIZE = "monitoringCacheSize";
        public const string CODEASSIGNMENTS = "codeAssignment";
        public const string BASELINK = "base_link";
        public const string ACTIVESTATE = "active";
        public const string PCPORT = "pcPort";
        public const string PCPORTADDRESS = "pcPortAddress";
        public const string PCMPIADDRESS = "pcMPIAddress";
        public const string ITEMMPIADDRESS = "itemMPIAddress";
        public const string CHILD_SLOT_NUMBER = "childModulNo";
        public const string DIAGNOSTICADDRESS = "diagnosticAddress";
        public const string INPUT_START_ADDRESS = "inputStartAddress";
        public const string OUTPUT_START_ADDRESS = "outputStartAddress";
        public const string CP_ELEMENT_INPUT_ADDRESS = "vbusInputAdress";
        public const string CP_ELEMENT_OUTPUT_ADDRESS = "vbusOutputAdress";
        public const string ALARM_OB = "alarmOb";
        public const string TPA_NUMBER = "tpaNumber";
        public const string IS_VIRTUELL_COMPONENT = "isVirtuell";
        public const string S7OVERPGOP = "s7overPgOp";

        public const string ONLINE_VALUE_HISTORY_LIMIT = "valueHistoryLimit";
        public const string ONLINE_VALUE_REFRESH_INTERVAL = "valueRefreshInterval";

        /// <summary>
        /// These four keys cover one cross-reference search: when it last ran, its result list, the
        /// filter structure used and the expander states of its view.
        /// </summary>
        public const string CROSSREFERENCE_LAST_SEARCHDATE = "lastSearchDate";
        public const string CROSSREFERENCE_RESULT = "resultReferenceList";
        public const string CROSSREFERENCE_FILTER = "filterStruct";
        public const string CROSSREFERENCE_EXPSTATES = "expanderStates";

        public const string LOGICANALYZER = "logicAnalyzer";
        public const string CAPTION = "caption";
        public const string ORDERNO = "orderNo";
        public const string PROJECT_META_INFO = "metaInfo";
        public const string CONNECTED_PLC_NAME = "connectedPlcName";
        public const string CONNECTED_PLC_TYPE = "connectedPlc";
        public const string COUNT_MODULES_ON_LOCAL_BUS = "countOfLocalModuls";
        public const string MONITORING_MARGIN_POSITION = "monitoringMarginPosition";
        public const string MONITORING_MARGIN_CANVASLEFTVALUE = "monitoringMarginCanvasLeftValue";
        public const string OPERAND_INFO_STATE = "operandInfoState";

        public const string APPLICATION_NAME = "applicationName";

        public const string ENDPOINT_PORT = "endpointPort";
        public const string ENDPOINT_TOKENS = "endpointTokens";
        public const string DEPRECATED_ALLOWED = "deprecatedAllowed";

        /// <summary>
        /// The policy keys name certificate-validation switches, anonymous write permission, and
        /// one flag for each of the three OPC UA message security modes. The switches are ignore
        /// time, ignore issuer time, ignore a missing revocation list for the certificate or its
        /// issuer, check the complete chain, and disable the revocation check. The mode flags are
        /// None, Sign and SignAndEncrypt.
        /// </summary>
        public const string POLICY_ID = "policyId";
        public const string POLICY_ENABLED = "policyEnabled";
        public const string IGN_TIME = "ignTime";
        public const string IGN_ISSUER_TIME = "ignIssuerTime";
        public const string IGN_MISS_CRL = "ignMissCrl";
        public const string IGN_MISS_ISSUER_CRL = "ignMissIssuerCrl";
        public const string CHECK_COMPLETE_CHAIN = "chckCompleteChain";
        public const string DISABLE_CRL_CHECK = "disableCrlCheck";
        public const string HAS_ANONYMOUS_WRITE_PERM = "hasAnonymousWritePerm";
        public const string MODE_NONE = "modeNone";
        public const string MODE_SIGN = "modeSign";
        public const string MODE_SIGN_AND_ENCRYPT = "modeSignAndEncrypt";

        /// <summary>
        /// There are two independent flags, one for the web visualisation server and one for the
        /// OPC UA server, rather than one key that selects between them.
        /// </summary>
        public const string ACTIVE_SERVER_WEBVISU = "isWebVisuActiveServer";
        public const string ACTIVE_SERVER_OPCUA = "isOpcUaActiveServer";

        /// <summary>
        /// Server and client certificates each have a companion key for the private key, so a
        /// certificate and its private key are named by two separate attributes.
        /// </summary>
        public const string OPCUA_SERVER_CERTIFICATE = "opcUaServerCertificate";
        public const string OPCUA_SERVER_CERTIFICATE_PRIVKEY = "opcUaServerCertificatePrivKey";
        public const string OPCUA_CLIENT_CERTIFICATE = "opcUaClientCertificate";
        public const string OPCUA_CLIENT_CERTIFICATE_PRIVKEY = "opcUaClientCertificatePrivKey";

        public const string OPCUA_USER_NAME = "opcUaUserName";
        /// <summary>
        /// A user entry is named by four keys: the user name, a password salt, the encrypted
        /// password and the assigned role.
        /// </summary>
        public const string OPCUA_USER_PWSALT = "opcUaUserPasswordSalt";
        public const string OPCUA_USER_ENCRYPTEDPW = "opcUaUserEncryptedPassword";
        public const string OPCUA_USER_ASSIGNEDROLE = "opcUaUserAssignedRole";

        /// <summary>
        /// These keys name the client-side connection: target, enabled flag, address, endpoint,
        /// anonymous-login flag, user name and password. After them come a server configuration
        /// archive and two limits, for node count and array size.
        /// </summary>
        public const string OPCUA_CONFIG_TARGET = "opcUaConfigTarget";
        public const string OPCUA_CONFIG_ENABLED = "opcUaConfigEnabled";
        public const string OPCUA_CLIENT_ADDRESS = "opcUaClientAddress";
        public const string OPCUA_CLIENT_ENDPOINT = "opcUaClientEndpoint";
        public const string OPCUA_CLIENT_ANONYMOUSLOGIN = "opcUaClientAnonymousLogin";
        public const string OPCUA_CLIENT_USERNAME = "opcUaClientUserName";
        public const string OPCUA_CLIENT_PASSWORD = "opcUaClientPassword";
        public const string OPCUA_SERVER_CONFIGTAR = "opcUaServerConfigTar";
        public const string OPCUA_MAX_NUMBER_NODES = "opcUaMaxNumberNodes";
        public const string OPCUA_MAX_ARRAY_SIZE = "opcUaMaxArraySize";

        public const string IS_PROJECT_TREE_VISIBLE = "isProjectTreeVisible";     

        public const string HMI_PROJECT_ENABLED = "hmiProjectEnabled";
    }
}
