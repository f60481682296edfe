/*
 * Defines the fixed string keys under which item definition attributes are stored and looked up,
 * so code that writes an attribute and code that reads it use one spelling. Most keys are
 * compile-time constants, and a few are static fields read at run time. Several names map to the
 * same key string, so on one attribute set they reach the same entry.
 */
namespace Pelnolia.VPSystem.VPObjects.VPData
{
    /// <summary>
    /// Static and without instance state; it only groups key strings. Const values are copied into
    /// each calling assembly at compile time, so changing one requires rebuilding those callers, or
    /// they keep using the old key.
    /// </summary>
    public static class VPDefinitionAttributIdentifier
    {
        public const string CATALOGID = "catalog_id";
        public const string CHANNELS = "channels";
        public const string ICON = "icon";
        public const string IOCATEGORY = "ioCategory";
        public const string IOTYPE = "ioType";
        public const string ORDER = "orderNo";
        public const string VENDOR = "vendor";
        public const string MODULSHORTINFO = "shortInfo";
        public const string CANBEIDEVICE = "canBeIDevice";
        public const string PROFINETMODULEID = "profinetModuleId";
        public const string PROFIBUSMODULEID = "profibusModuleId";
        public const string MODULEID = "moduleId";
        public const string PICTURE = "picture";
        public const string TEMPLATENAME = "templ_name";
        public const string CAPTIONNAME = "captionName";
        public const string VBUSINPUTADRESS = "vbusInputAdress";
        public const string VBUSOUTPUTADRESS = "vbusOutputAdress";
        public const string VBUSSIZEIDENTIFIER = "vbusSizeIdentifier";
        /// <summary>
        /// Same key string as VBUS_TYPE_CODE below. VBUSSIZEIDENTIFIER and VBUS_SIZE_IDENT, by
        /// contrast, hold different keys ('vbusSizeIdentifier' and 'vbusIdentifier').
        /// </summary>
        public const string VBUSTYPECODE = "vbusTypeCode";
        public const string VERSION = "version";
        /// <summary>
        /// Same key string as S7_VARIABLE_TABLE_TYPE, so both names read and write one attribute.
        /// </summary>
        public const string TYPE = "type";
        public const string INSTANCENUMBER = "number";
        public const string EXPANDSTATE = "expanded";
        public const string ACTIVESTATE = "active";
        public const string AVAILABLETEMPLATES = "availableTemplates";
        public const string TEMPLATES = "templates";
        public const string SYMBOL_METADATA = "symbolMetaData";
        public const string COMPILE_ERR = "hasCompileError";
        public const string COMPILE_ERR_MSG = "compileError";
        public const string COMPILE_REQUIRED = "isCompileRequired";
        public const string NEED_TO_CREATE_ASCII_STREAM = "needToCreateAsciiStream";
        public const string BLOCKCREATOR = "creator";
        /// <summary>
        /// Shares its key with CREATIONTIME, and BLOCKMODIFICATIONTIME shares its key with
        /// MODIFICATIONTIME, so on one attribute set either name of a pair reaches the same entry.
        /// </summary>
        public const string BLOCKCREATORTIME = "creationtime";
        public const string BLOCKMODIFICATOR = "modificator";
        public const string BLOCKMODIFICATIONTIME = "modificationtime";
        public const string BASELINK = "base_link";
        public const string KNOW_HOW_PROTECT = "know_how_protect";
        public const string AUTHOR = "author";
        public const string CREATIONTIME = "creationtime";
        public const string MODIFICATIONTIME = "modificationtime";
        public const string CREATIONUSER = "creationUser";
        public const string CREATIONUSERID = "creationUserid";
        public const string MODIFICATIONUSER = "modificationUser";
        public const string MODIFICATIONUSERID = "modificationUserid";
        public const string CREATEONVERSION = "sourceVersion";
        public const string ISSYMBOLICMIGRATIONNECESSARY = "isSymbolicMigrationNecessary";
        public const string S7_VARIABLE_TABLE_TYPE = "type";
        public const string GSD_MODULE_TYPE = "gsdModuleType";
        public const string GSD_MODULE_NAME = "gsdModuleName";
        public const string IS_DIAGNOSTICADDRESS = "isDiagnosticAddress";
        public const string BIT_SIZE_INPUT = "bitSizeInput";
        public const string BIT_SIZE_OUTPUT = "bitSizeOutput";
        public const string BYTE_SIZE_INPUT = "byteSizeInput";
        public const string BYTE_SIZE_OUTPUT = "byteSizeOutput";
        public const string CHANNEL_COUNT = "channelCount";
        public const string BIT_SIZE_CHANNEL = "bitSizeChannel";
        public const string BYTE_SIZE_CHANNEL = "byteSizeChannel";
        public const string IS_IDEVICE_FLAG = "isIDeviceFlag";
        public const string CHANNEL_COUNT_INPUT = "channelCountInput";
        public const string CHANNEL_COUNT_OUTPUT = "channelCountOutput";

        public const string S7_TYPE_CODE = "s7TypeCode";
        public const string VBUS_TYPE_CODE = "vbusTypeCode";
        public const string VBUS_SIZE_IDENT = "vbusIdentifier";
        public const string WTH_SPEED_BUS = "withSPEEDBus";
        public const string COUNT_OF_VBUS_MODULS = "countOfVBusModuls";

        public const string HMI_CONTROLS_CATALOG = "hmiControlsCatalog";
        public const string ALARMS = "alarms";

        public const string VAR_CLASS = "varClass";
        public const string ISVISIBLE = "isVisible";

        public const string FIELDBUS_TYPE = "fieldbusType";

        public const string LABEL_LAYOUT = "labelLayout";

        public const string CURRENT_DEMAND = "currentDemand";

        /// <summary>
        /// Static readonly rather than const, so the value is read at run time and callers see a
        /// change without recompiling. It cannot serve as a switch case label or an attribute
        /// argument.
        /// </summary>
        public static readonly string GSDMLFILENAME = "GsdmlFileName";
        public const string DEVICE_DESCRIPTION_FILENAME = "deviceDescriptionFileName";

        /// <summary>
        /// These four are plain static fields, not const or readonly. They are read at run time,
        /// cannot be case labels, and any code with access can assign a new key, which then applies
        /// to every later reader.
        /// </summary>
        public static string SUPPORT_BUS_MASTER_MODE = "supportBusMaster";
        public static string SUPPORT_BUS_SLAVE_MODE = "supportBusSlave";
        public static string SUPPORT_SET_TO_NONE_MODE = "supportSetToNone";
        public static string SUPPORT_PN_IDEVICE_MODE = "suportPnIDevice";

        public const string INTERFACE_DESIGNATION = "interfaceDesignation";

        /// <summary>
        /// SLAVE_ELEMENT_ID, MAX_NUMBER_OF_SLAVES and ASCII_MNEMONIC_ID are assignable static
        /// fields among const neighbours, so the same run-time rules apply to them.
        /// </summary>
        public static string SLAVE_ELEMENT_ID = "slaveElementId";
        public const string INTERFACE_SUB_SLOT_NUMBER = "interfaceSubSlotNumber";
        public static string MAX_NUMBER_OF_SLAVES = "maxNumberOfSlaves";
        public static string ASCII_MNEMONIC_ID = "generatedAsciiMnemonicId";
        public const string OWNER_SLOT_NUMBER = "OwnerItemSlot";
        public const string TABLE_ID = "tableId";

        //Metadata information
        public const string VENDOR_ID = "vendorId";
        public const string PRODUCTCODE = "productCode";
        public const string REVISION = "revisionNumber";

        public const string OBJECT_META_DATA = "metaData";

        public const string SettingId = "settingIdent";
        public const string SettingRootId = "settingRootIdent";

        public const string ProfinetDeviceIdentifier = "profinetDeviceIdentifier";
    }
}
