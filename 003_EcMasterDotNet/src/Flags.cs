/*
 * Defines the numeric enumerations for object dictionary entries, mailbox protocols, slave info
 * queries, data types, scan results and link settings. Bit-valued sets are combined with OR, while
 * the others are plain codes. Several members are second names for an existing value, so two
 * spellings resolve to the same number.
 */
namespace EcMasterDotNet
{
    using System;

    #region Enums

    /// <summary>
    /// Each member is a distinct bit, so a request for several descriptions is their OR, e.g.
    /// OBJACCESS|DEFAULTVALUE|MAXVALUE = 0x51.
    /// </summary>
    [Flags]
    public enum ECoeObEntryDescInfo
    {
        OBJACCESS = 0x00000001,
        OBJCATEGORY = 0x00000002,
        PDOMAPPING = 0x00000004,
        UNITTYPE = 0x00000008,
        DEFAULTVALUE = 0x00000010,
        MINVALUE = 0x00000020,
        MAXVALUE = 0x00000040
    };

    /// <summary>
    /// Distinct bits, so the set CoE plus FoE is COE|FOE = 0x00C.
    /// </summary>
    [Flags]
    public enum EMbxProtocol
    {
        AOE = 0x001,
        EOE = 0x002,
        COE = 0x004,
        FOE = 0x008,
        SOE = 0x010,
        VOE = 0x020
    }

    /// <summary>
    /// NONE is zero, so it is also the default value of an unassigned field of this type.
    /// </summary>
    public enum EMailBoxFlags
    {
        NONE = 0x000,
        SDO_COMPLETE = 0x001
    }

    /// <summary>
    /// Read and write rights per state occupy separate bits, so full read access is
    /// R_PREOP|R_SAFEOP|R_OP = 0x07 and all rights give 0x3F; without [Flags], such combinations
    /// print as numbers.
    /// </summary>
    public enum ECoeObEntryAccess
    {
        R_PREOP = 0x0001,
        R_SAFEOP = 0x0002,
        R_OP = 0x0004,
        W_PREOP = 0x0008,
        W_SAFEOP = 0x0010,
        W_OP = 0x0020
    }

    /// <summary>
    /// Numbered implicitly from eUnknown = 0 upward, so eEscType is 31; inserting or reordering a
    /// member shifts every later number and changes the meaning of any value stored or exchanged as
    /// an integer.
    /// </summary>
    public enum INFOENTRY
    {
        eUnknown = 0,
        ePdoffs_in,
        ePdsize_in,
        ePdoffs_out,
        ePdsize_out,
        ePhys_address,
        ePortstate,
        eDcsupport,
        eDc64support,
        eAlias_address,
        eCfgphy_address,
        eDevice_name,
        eIsmailbox_slave,
        ePdoffs_in2,
        ePdsize_in2,
        ePdoffs_out2,
        ePdsize_out2,
        ePdoffs_in3,
        ePdsize_in3,
        ePdoffs_out3,
        ePdsize_out3,
        ePdoffs_in4,
        ePdsize_in4,
        ePdoffs_out4,
        ePdsize_out4,
        eMbx_outsize,
        eMbx_insize,
        eMbx_outsize2,
        eMbx_insize2,
        eIsoptional,
        eIspresent,
        eEscType
    }

    /// <summary>
    /// A number outside 7 to 9 can still be cast to this type and matches no name.
    /// </summary>
    public enum ECoEObjCode : uint
    {
        VARIABLE = 0x07,
        ARRAY = 0x08,
        RECORD = 0x09
    }

    /// <summary>
    /// Codes are explicit and not contiguous: within 0 to 55, the numbers 14, 23, 28, 34, 36 and 38
    /// have no name, so casting them yields an unnamed value.
    /// </summary>
    public enum EDataTypes : uint
    {
        UNKNOWN = 0,
        BOOLEAN = 1,
        INTEGER8 = 2,
        INTEGER16 = 3,
        INTEGER32 = 4,
        UNSIGNED8 = 5,
        UNSIGNED16 = 6,
        UNSIGNED32 = 7,
        REAL32 = 8,
        VISIBLESTRING = 9,
        OCTETSTRING = 10,
        UNICODESTRING = 11,
        TIMEOFDAY = 12,
        TIMEDIFFERENCE = 13,
        DOMAIN = 15,
        INTEGER24 = 16,
        REAL64 = 17,
        INTEGER40 = 18,
        INTEGER48 = 19,
        INTEGER56 = 20,
        INTEGER64 = 21,
        UNSIGNED24 = 22,
        UNSIGNED40 = 24,
        UNSIGNED48 = 25,
        UNSIGNED56 = 26,
        UNSIGNED64 = 27,
        GUID = 29,
        BYTE = 30,
        WORD = 31,
        DWORD = 32,
        PDOMAPPING = 33,
        IDENTITY = 35,
        COMMAND = 37,
        PDOCOMPAR = 39,
        ENUM = 40,
        SMPAR = 41,
        RECORD = 42,
        BACKUP_PARAMETER = 43,
        MODULAR_DEVICE_PROFILE = 44,
        BITARR8 = 45,
        BITARR16 = 46,
        BITARR3 = 47,
        BIT1 = 48,
        BIT2 = 49,
        BIT3 = 50,
        BIT4 = 51,
        BIT5 = 52,
        BIT6 = 53,
        BIT7 = 54,
        BIT8 = 55,
        ARRAY_OF_INT = 608,
        ARRAY_OF_SINT = 609,
        ARRAY_OF_DINT = 610,
        ARRAY_OF_UDINT = 611,
        ERROR_SETTING = 641,
        HISTORY = 642,
        EXTERNAL_SYNC_STATUS = 643,
        EXTERNAL_SYNC_SETTINGS = 644,
        FSOEFRAME = 645,
        FSOECOMMPAR = 646,
        /// <summary>
        /// The same types under the e-prefixed names that callers use; BITARR3 is the 32-bit bit array.
        /// </summary>
        eNULL = UNKNOWN,
        /// <summary>
        /// Aliases share numbers, so Enum.ToString or Enum.GetName on such a value may return
        /// either name; compare values, not names.
        /// </summary>
        eBOOLEAN = BOOLEAN,
        eBYTE = BYTE,
        eWORD = WORD,
        eDWORD = DWORD,
        eBIT1 = BIT1,
        eBIT2 = BIT2,
        eBIT3 = BIT3,
        eBIT4 = BIT4,
        eBIT5 = BIT5,
        eBIT6 = BIT6,
        eBIT7 = BIT7,
        eBIT8 = BIT8,
        eBITARR8 = BITARR8,
        eBITARR16 = BITARR16,
        eBITARR32 = BITARR3,
        eINT8 = INTEGER8,
        eINT16 = INTEGER16,
        eINT24 = INTEGER24,
        eINT32 = INTEGER32,
        eINT40 = INTEGER40,
        eINT48 = INTEGER48,
        eINT56 = INTEGER56,
        eINT64 = INTEGER64,
        eUINT8 = UNSIGNED8,
        eUINT16 = UNSIGNED16,
        eUINT24 = UNSIGNED24,
        eUINT32 = UNSIGNED32,
        eUINT40 = UNSIGNED40,
        eUINT48 = UNSIGNED48,
        eUINT56 = UNSIGNED56,
        eUINT64 = UNSIGNED64,
        eREAL32 = REAL32,
        eREAL64 = REAL64,
        eSTRING = VISIBLESTRING,
        eOCTET_STRING = OCTETSTRING,
        eWSTRING = UNICODESTRING,
        eARRAY_OF_INT = ARRAY_OF_INT,
        eARRAY_OF_SINT = ARRAY_OF_SINT,
        eARRAY_OF_DINT = ARRAY_OF_DINT,
        eARRAY_OF_UDINT = ARRAY_OF_UDINT,
        eTIME_OF_DAY = TIMEOFDAY,
        eTIME_DIFFERENCE = TIMEDIFFERENCE
    }

    /// <summary>
    /// Each result reuses the number of an ECError member, so an ECError value cast to this type
    /// keeps its number and gets a name only if listed here.
    /// </summary>
    public enum ECScanBus : uint
    {
        SUCCESS = (uint)ECError.EC_NOERROR,
        BUSY = (uint)ECError.EC_BUSY,
        NOTREADY = (uint)ECError.EC_NOTREADY,
        BUSCONFIG_MISMATCH = (uint)ECError.EC_BUSCONFIG_MISMATCH,
        LINK_DISCONNECTED = (uint)ECError.EC_LINK_DISCONNECTED,
        RED_LINEBREAK = (uint)ECError.EC_REDLINEBREAK,
        JUNCTIONRED_LINEBREAK = (uint)ECError.EC_JUNCTION_RED_LINE_BREAK,
        LINE_CROSSED = (uint)ECError.EC_LINE_CROSSED,
        TIMEOUT = (uint)ECError.EC_TIMEOUT,
        UNKNOWN = (uint)ECError.EC_NOTFOUND,
    }

    public enum ELinkMode : uint
    {
        UNDEFINED = 0x00,
        INTERRUPT = 0x01,
        POLLING = 0x02,
        /// <summary>
        /// A second name for POLLING (2), not a separate mode.
        /// </summary>
        EcLinkMode_POLLING = POLLING
    }

    public enum ELinkType : uint
    {
        UNDEFINED = 0x00,
        WINPCAP = 0x01,
        /// <summary>
        /// A second name for WINPCAP (1).
        /// </summary>
        EcLinkType_PCAP = WINPCAP,
        SOCKRAW = 0x02,
        I8254X = 0x03,
        I8255X = 0x04
    }

    public enum EC_T_DEFALT_VALUE : uint
    {
        EC_T_DEFALT_VALUE_ATECAT_VERSION = 0,
        EC_T_DEFALT_VALUE_ATECAT_SIGNATURE,
        EC_T_DEFALT_VALUE_INVALID_SLAVE_ID,
        EC_T_DEFALT_VALUE_MASTER_SLAVE_ID,
        EC_T_DEFALT_VALUE_MAX_NUMOF_MASTER_INSTANCES,
        BCppDummy = 0xffffffff
    }

    #endregion
}
