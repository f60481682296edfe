/*
 * Stand-in for the native EtherCAT master runtime (libEcMasterDotNetNative), a device library that
 * this machine lacks. Written from this project's own calls (003's DllImport declarations and the
 * callers in 001), with only the exports the online jobs call. Each structure is laid out as 003's
 * managed declarations marshal it (a managed bool is a 4-byte int).
 *
 * It simulates one master with a fixed bus of two digital IO slaves (vendor 0xE42, product 0x1234,
 * revision 0x10000, 16 outputs and 16 inputs that the device wires back as inputs). Each slave has
 * its ESC register space with the AL state machine, an EEPROM image built from its identity, a CoE
 * object dictionary, process data and a FoE file store. The configuration handed in by
 * ecConfigureMaster (ENI XML, or generated from the bus) sets the station addresses, the process
 * image and its variables. No frames are sent and no notifications are raised.
 */
#include <ctype.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))
typedef int32_t BOOL32;

/* result codes (003 ECError) */
#define EC_NOERROR 0u
#define EC_NOTSUPPORTED 0x98110001u
#define EC_INVALIDINDEX 0x98110002u
#define EC_INVALIDOFFSET 0x98110003u
#define EC_INVALIDSIZE 0x98110005u
#define EC_INVALIDDATA 0x98110006u
#define EC_NOMEMORY 0x9811000Au
#define EC_INVALIDPARM 0x9811000Bu
#define EC_NOTFOUND 0x9811000Cu
#define EC_INVALIDSTATE 0x9811000Eu
#define EC_BUSCONFIG_MISMATCH 0x9811001Eu
#define EC_SLAVE_ERROR 0x98110024u
#define EC_SDO_ABORTCODE_READONLY 0x98110049u
#define EC_SDO_ABORTCODE_INDEX 0x9811004Au
#define EC_SDO_ABORTCODE_DATA_SIZE 0x98110050u
#define EC_SDO_ABORTCODE_OFFSET 0x98110053u
#define EC_FOE_ERRCODE_NOTFOUND 0x98110061u
#define EC_FOE_ERRCODE_DISKFULL 0x98110063u

#define MASTER_VERSION 0x03010000u
#define MASTER_SIGNATURE 0x45435354u
#define INVALID_SLAVE_ID 0xFFFFFFFFu
#define MASTER_SLAVE_ID 0x10000u
#define MAX_INSTANCES 10u

/* EtherCAT states as 003's DN_EC_T_STATE numbers them */
enum { ST_INIT = 1, ST_PREOP = 2, ST_BOOT = 3, ST_SAFEOP = 4, ST_OP = 8 };

/* ------------------------------------------------------------------------------------------ */
/* structures as 003 marshals them                                                             */

typedef struct { char Data[512]; } EC_STRING_HLP;

typedef struct {
    uint32_t dwSignature, dwSize;
    uint8_t oLinkParms[132], oLinkParmsRed[132];
    uint32_t dwBusCycleTimeUsec, dwMaxBusSlaves, dwMaxAcycFramesQueued, dwAdditionalEoEEndpoints;
    uint32_t dwMaxAcycBytesPerCycle, dwMaxAcycFramesPerCycle, dwMaxAcycCmdsPerCycle;
    uint32_t dwMaxSlavesProcessedPerCycle, dwEcatCmdMaxRetries, dwEcatCmdTimeout, dwEoETimeout;
    uint32_t dwFoEBusyTimeout;
    BOOL32 bVLANEnable;
    uint16_t wVLANId;
    uint8_t byVLANPrio;
    uint32_t dwLogLevel;
    void *pfLogMsgCallBack;
    BOOL32 bLogToLinkLayer;
} INIT_MASTER_PARMS;

typedef struct { void *pCallerData; void *pfnNotify; } REGISTERPARMS;
typedef struct {
    uint32_t dwClntId;
    void *pbyPDIn;
    uint32_t dwPDInSize;
    void *pbyPDOut;
    uint32_t dwPDOutSize;
} REGISTERRESULTS;

typedef struct {
    uint32_t dwSlaveId, adwPortSlaveIds[4];
    uint16_t wPortState, wAutoIncAddress;
    BOOL32 bDcSupport, bDc64Support;
    uint32_t dwVendorId, dwProductCode, dwRevisionNumber, dwSerialNumber;
    uint8_t byESCType, byESCRevision;
    uint16_t wESCBuild;
    uint8_t byPortDescriptor;
    uint16_t wFeaturesSupported, wStationAddress, wAliasAddress, wAlStatus, wAlStatusCode;
    uint32_t dwSystemTimeDifference;
    uint16_t wMbxSupportedProtocols, wDlStatus, wPrevPort, wIdentifyData;
    BOOL32 bLineCrossed;
    uint32_t dwSlaveDelay, dwPropagDelay;
    BOOL32 bIsRefClock, bIsDeviceEmulation;
} BUS_SLAVE_INFO;

typedef struct {
    uint32_t dwScanBusStatus, dwVendorId, dwProductCode, dwRevisionNumber, dwSerialNumber;
    uint16_t wPortState;
    BOOL32 bDcSupport, bDc64Support;
    uint16_t wAliasAddress, wPhysAddress;
    uint32_t dwPdOffsIn, dwPdSizeIn, dwPdOffsOut, dwPdSizeOut, dwPdOffsIn2, dwPdSizeIn2, dwPdOffsOut2;
    uint32_t dwPdSizeOut2, dwPdOffsIn3, dwPdSizeIn3, dwPdOffsOut3, dwPdSizeOut3, dwPdOffsIn4;
    uint32_t dwPdSizeIn4, dwPdOffsOut4, dwPdSizeOut4;
    uint16_t wCfgPhyAddress;
    char abyDeviceName[80];
    BOOL32 bIsMailboxSlave;
    uint32_t dwMbxOutSize, dwMbxInSize, dwMbxOutSize2, dwMbxInSize2, dwErrorCode, dwSBErrorCode;
    uint8_t byPortDescriptor, byESCType;
    uint16_t wSupportedMbxProtocols, wAlStatusValue, wAlStatusCode;
    BOOL32 bIsOptional, bIsPresent;
    uint16_t wNumProcessVarsInp, wNumProcessVarsOutp;
    uint32_t dwSlaveId;
    BOOL32 bIsHCGroupPresent;
    uint32_t aPortSlaveIds[4], dwSystemTimeDifference;
} GET_SLAVE_INFO;

typedef struct {
    uint32_t dwSlaveId;
    char abyDeviceName[80];
    uint32_t dwHCGroupIdx;
    BOOL32 bIsPresent, bIsHCGroupPresent;
    uint32_t dwVendorId, dwProductCode, dwRevisionNumber, dwSerialNumber;
    uint16_t wStationAddress, wAutoIncAddress;
    uint32_t dwPdOffsIn, dwPdSizeIn, dwPdOffsOut, dwPdSizeOut, dwPdOffsIn2, dwPdSizeIn2, dwPdOffsOut2;
    uint32_t dwPdSizeOut2, dwPdOffsIn3, dwPdSizeIn3, dwPdOffsOut3, dwPdSizeOut3, dwPdOffsIn4;
    uint32_t dwPdSizeIn4, dwPdOffsOut4, dwPdSizeOut4;
    uint32_t dwMbxSupportedProtocols, dwMbxOutSize, dwMbxInSize, dwMbxOutSize2, dwMbxInSize2;
    BOOL32 bDcSupport;
    uint16_t wNumProcessVarsInp, wNumProcessVarsOutp, wPrevStationAddress, wPrevPort;
    uint16_t wIdentifyAdo, wIdentifyData;
    uint8_t byPortDescriptor;
    uint16_t wWkcStateDiagOffsIn[4], wWkcStateDiagOffsOut[4], awMasterSyncUnitIn[4];
    uint16_t awMasterSyncUnitOut[4];
    BOOL32 bDisabled, bDisconnected, bExtended;
} CFG_SLAVE_INFO;

typedef struct {
    char szName[72];
    uint16_t wDataType, wFixedAddr;
    int32_t nBitSize, nBitOffs;
    BOOL32 bIsInputData;
} PROCESS_VAR_INFO;

typedef struct {
    char szName[128];
    uint16_t wDataType, wFixedAddr;
    int32_t nBitSize, nBitOffs;
    BOOL32 bIsInputData;
    uint16_t wIndex, wSubIndex, wPdoIndex, wWkcStateDiagOffs, wMasterSyncUnit, wRes1;
    uint32_t dwRes1;
} PROCESS_VAR_INFO_EX;

typedef struct {
    uint16_t wRxErrorCounter[4];
    uint8_t byFwdRxErrorCounter[4], byEcatProcUnitErrorCounter, byPDIErrorCounter;
    uint16_t wAlStatusCode;
    uint8_t byLostLinkCounter[4];
} SLVSTATISTICS_DESC;

typedef struct { uint32_t dwNumCycEntries, dwTaskId, dwPriority, dwCycleTime; } CYC_CONFIG_DESC;
typedef struct { uint32_t dwResultCode, dwSlaveCount; } SB_STATUS_NTFY_DESC;
typedef struct { uint8_t b[6]; } ETHERNET_ADDRESS;

typedef struct {
    uint16_t wObIndex, wDataType;
    uint8_t byObjCode, byObjCategory, byMaxNumSubIndex;
    char pchObName[255];
} COE_OBDESC;

typedef struct {
    uint16_t wObIndex;
    uint8_t byObSubIndex, byValueInfo;
    uint16_t wDataType, wBitLen;
    uint8_t byObAccess;
    BOOL32 bRxPdoMapping, bTxPdoMapping, bObCanBeUsedForBackup, bObCanBeUsedForSettings;
    uint16_t dwUnitType;
    char szObName[255];
} COE_ENTRYDESC;

typedef struct {
    uint16_t wSubIndex0;
    BOOL32 bEntryValid;
    uint32_t dwVendorID, dwProductCode, dwRevisionNo, dwSerialNo;
    char szDeviceName[80];
    uint16_t wAutoIncAddr, wPhysAddr, wConfigPhysAddr, wAliasAddr, wPortState;
    BOOL32 bDCSupport, bDC64Support, bMailboxSupport;
    uint32_t dwReqState, dwCurState;
    BOOL32 bErrFlagSet, bEnableLinkMsgs;
    uint32_t dwErrorCode;
    BOOL32 bSyncPulseActive;
    uint32_t dwDCSync0Period, dwDCSync1Period, dwSBErrorCode;
    uint16_t wRxErrorCounter[4];
    uint8_t byFwdRxErrorCounter[4], byEcatProcUnitErrorCounter, byPDIErrorCounter;
    uint16_t wMbxSupportedProtocols;
    uint8_t byLostLinkCounter[4], byFmmusSupported, bySyncManagersSupported, byRamSizeKb;
    uint8_t byPortDescriptor, byESCType;
    BOOL32 bSlaveIsOptional, bSlaveIsPresent;
    uint32_t dwHotConnectGroupId, dwSystemTimeDifference, dwPdOffsIn, dwPdSizeIn, dwPdOffsOut;
    uint32_t dwPdSizeOut;
} OBJ3XXX;

typedef struct {
    uint16_t wSubIndex0, wFixedStationAddr;
    char szType[64], szName[64];
    uint32_t dwDeviceType, dwVendorID, dwProductCode, dwRevision, dwSerial;
    uint16_t wMailboxOutSize, wMailboxInSize;
} OBJ8XXX;

typedef struct {
    uint16_t wSubIndex0, wFixedStationAddr;
    uint32_t dwVendorID, dwProductCode, dwRevision, dwSerial;
    uint16_t wDLStatus;
} OBJ9XXX;

typedef struct {
    uint16_t wSubIndex0;
    uint32_t dwCRC32ConfigCheckSum, dwNumSlavesFound, dwNumDCSlavesFound, dwNumCfgSlaves;
    uint32_t dwNumMbxSlaves, dwTXFrames, dwRXFrames, dwLostFrames, dwCyclicFrames;
    uint32_t dwCyclicDatagrams, dwAcyclicFrames, dwAcyclicDatagrams, dwClearCounters;
} OBJ2002;

typedef struct {
    uint16_t wSubIndex0;
    uint32_t dwApplicationVersion, dwMasterVersion, dwMaxSlavesProcessedPerCycle, dwEcatCmdTimeout;
    uint32_t dwEcatCmdMaxRetries, dwBusCycleTimeUsec, dwEoeTimeout, dwFoeBusyTimeout;
    uint32_t dwMaxAcycFramesQueued, dwMaxAcycCmdsPerFrame, dwMaxBusSlave, dwStateChangeDebug;
    char szDriverIdent[40];
    BOOL32 bPollingModeActive, bAllocSendFrameActive;
} OBJ2020;

typedef struct {
    uint16_t wSubIndex0;
    uint32_t dwBytesPerSecondAct, dwBytesPerSecondMin, dwBytesPerSecondMax;
    uint32_t dwBytesPerCycleAct, dwBytesPerCycleMin, dwBytesPerCycleMax;
} OBJ2200;

typedef struct {
    uint16_t wSubIndex0, wIndexDistance, wMaxModuleCnt;
    uint32_t dwGeneralCfg, dwGeneralInfo;
} OBJF000;

/* ------------------------------------------------------------------------------------------ */
/* the simulated bus                                                                           */

#define BUS_SLAVES 2
#define EEP_WORDS 128
#define PD_BYTES 2
#define FOE_FILES 4
#define FOE_SIZE 4096

typedef struct {
    uint16_t index;
    uint8_t sub, access;        /* access: bit 0..2 read in PREOP/SAFEOP/OP, bit 3..5 write */
    uint16_t dataType, bitLen;
    const char *name;
    uint8_t *value;             /* bitLen/8 bytes (strings: their length) */
} CoeEntry;

typedef struct {
    char name[64];
    uint32_t len;
    int used;
    uint8_t data[FOE_SIZE];
} FoeFile;

typedef struct {
    uint32_t vendor, product, revision, serial;
    uint8_t esc[0x1000];                /* ESC registers */
    uint16_t eeprom[EEP_WORDS];
    uint8_t out[PD_BYTES], in[PD_BYTES]; /* application side of the process data */
    uint8_t devType[4], identity[4 * 4], sub0[10], pdoMap[3 * 4], smType[4], smAssign[2 * 2];
    char devName[16], hwVersion[8], swVersion[8];
    CoeEntry od[28];
    int odCount;
    FoeFile files[FOE_FILES];
} SimSlave;

typedef struct {
    char name[80];
    uint16_t physAddr, autoIncAddr;
    uint32_t vendor, product, revision, serial;
    uint32_t inOffs, inSize, outOffs, outSize;  /* bits */
    int mailbox;
} CfgSlave;

typedef struct {
    char name[128];
    uint16_t dataType;
    int32_t bitSize, bitOffs;
    int input;
} CfgVar;

#define MAX_CFG_SLAVES 64
#define MAX_VARS 512
#define MAX_FORCED 64
#define MAX_TFERS 32

typedef struct { int input; uint32_t bitOffs; uint16_t bitLen; uint8_t data[64]; } Forced;
typedef struct { int used; uint32_t size, len; uint8_t *buf; } MbxTfer;

static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;
static SimSlave g_bus[BUS_SLAVES];
static int g_busReady;
static int g_initDone, g_masterInit, g_configured, g_clientId;
static uint32_t g_masterState = 0, g_cycleTimeUs = 1000, g_maxBusSlaves = 256;
static uint32_t g_scanResult = EC_NOTFOUND, g_scanCount, g_configCrc;
static uint32_t g_cyclicFrames, g_acyclicFrames;
static CfgSlave g_cfg[MAX_CFG_SLAVES];
static int g_cfgCount;
static CfgVar g_vars[MAX_VARS];
static int g_varCount;
static uint8_t *g_pdIn, *g_pdOut;
static uint32_t g_pdInSize, g_pdOutSize;
static Forced g_forced[MAX_FORCED];
static int g_forcedCount;
static MbxTfer g_tfers[MAX_TFERS];

#define LOCK() pthread_mutex_lock(&g_lock)
#define UNLOCK() pthread_mutex_unlock(&g_lock)

static uint16_t rd16(const uint8_t *p) { return (uint16_t)(p[0] | (p[1] << 8)); }
static void wr16(uint8_t *p, uint16_t v) { p[0] = (uint8_t)v; p[1] = (uint8_t)(v >> 8); }
static void wr32(uint8_t *p, uint32_t v) { wr16(p, (uint16_t)v); wr16(p + 2, (uint16_t)(v >> 16)); }
static void copyStr(char *dst, size_t n, const char *src) { strncpy(dst, src, n - 1); dst[n - 1] = 0; }

static void addEntry(SimSlave *s, uint16_t index, uint8_t sub, uint8_t access, uint16_t type,
                     uint16_t bits, const char *name, uint8_t *value)
{
    CoeEntry *e = &s->od[s->odCount++];
    e->index = index; e->sub = sub; e->access = access; e->dataType = type; e->bitLen = bits;
    e->name = name; e->value = value;
}

/* The fixed bus: each slave's registers, EEPROM and object dictionary come from its identity. */
static void buildBus(void)
{
    for (int i = 0; i < BUS_SLAVES; i++) {
        SimSlave *s = &g_bus[i];
        memset(s, 0, sizeof(*s));
        s->vendor = 0xE42; s->product = 0x1234; s->revision = 0x10000; s->serial = 1000 + i;

        s->esc[0x0000] = 0x11;                 /* ESC type */
        s->esc[0x0001] = 1;                    /* revision */
        wr16(&s->esc[0x0002], 1);              /* build */
        s->esc[0x0004] = 3;                    /* FMMUs */
        s->esc[0x0005] = 4;                    /* sync managers */
        s->esc[0x0006] = 8;                    /* RAM in KB */
        s->esc[0x0007] = 0x0F;                 /* ports 0 and 1: MII */
        wr16(&s->esc[0x0008], 0x0004);         /* features */
        wr16(&s->esc[0x0010], (uint16_t)(1001 + i));
        wr16(&s->esc[0x0130], ST_INIT);

        /* EEPROM: configuration area with its checksum, identity, mailbox, protocols */
        s->eeprom[0x0000] = 0x0C80;            /* PDI control: 0x80, ESC config 0x0C */
        s->eeprom[0x0004] = 0;                 /* configured station alias */
        uint8_t crc = 0xFF;
        for (int b = 0; b < 14; b++) {
            crc ^= (uint8_t)(s->eeprom[b / 2] >> (8 * (b % 2)));
            for (int k = 0; k < 8; k++) crc = (uint8_t)(crc & 0x80 ? (crc << 1) ^ 0x07 : crc << 1);
        }
        s->eeprom[0x0007] = crc;
        s->eeprom[0x0008] = (uint16_t)s->vendor;   s->eeprom[0x0009] = (uint16_t)(s->vendor >> 16);
        s->eeprom[0x000A] = (uint16_t)s->product;  s->eeprom[0x000B] = (uint16_t)(s->product >> 16);
        s->eeprom[0x000C] = (uint16_t)s->revision; s->eeprom[0x000D] = (uint16_t)(s->revision >> 16);
        s->eeprom[0x000E] = (uint16_t)s->serial;   s->eeprom[0x000F] = (uint16_t)(s->serial >> 16);
        s->eeprom[0x0018] = 0x1000; s->eeprom[0x0019] = 128;   /* mailbox out */
        s->eeprom[0x001A] = 0x1080; s->eeprom[0x001B] = 128;   /* mailbox in */
        s->eeprom[0x001C] = 0x000C;                            /* CoE | FoE */
        s->eeprom[0x003E] = 0x007F;                            /* size: 128 KBit - 1 */
        s->eeprom[0x003F] = 1;                                 /* version */
        for (int w = 0x40; w < EEP_WORDS; w++) s->eeprom[w] = 0xFFFF;

        /* CoE object dictionary */
        wr32(s->devType, 0x00000191);
        wr32(&s->identity[0], s->vendor); wr32(&s->identity[4], s->product);
        wr32(&s->identity[8], s->revision); wr32(&s->identity[12], s->serial);
        copyStr(s->devName, sizeof(s->devName), "DIO16");
        copyStr(s->hwVersion, sizeof(s->hwVersion), "1.0");
        copyStr(s->swVersion, sizeof(s->swVersion), "1.0");
        s->sub0[0] = 4; s->sub0[1] = 2; s->sub0[2] = 1; s->sub0[3] = 4; s->sub0[4] = 1; s->sub0[5] = 1;
        s->sub0[6] = 1; s->sub0[7] = 2; s->sub0[8] = 1; s->sub0[9] = 2;
        wr32(&s->pdoMap[0], 0x70000108); wr32(&s->pdoMap[4], 0x70000208); wr32(&s->pdoMap[8], 0x60000110);
        s->smType[0] = 1; s->smType[1] = 2; s->smType[2] = 3; s->smType[3] = 4;
        wr16(&s->smAssign[0], 0x1600); wr16(&s->smAssign[2], 0x1A00);
        const uint8_t R = 0x07, RW = 0x3F;
        addEntry(s, 0x1000, 0, R, 7, 32, "Device type", s->devType);
        addEntry(s, 0x1008, 0, R, 9, 8 * 5, "Device name", (uint8_t *)s->devName);
        addEntry(s, 0x1009, 0, R, 9, 8 * 3, "Hardware version", (uint8_t *)s->hwVersion);
        addEntry(s, 0x100A, 0, R, 9, 8 * 3, "Software version", (uint8_t *)s->swVersion);
        addEntry(s, 0x1018, 0, R, 5, 8, "Identity", &s->sub0[0]);
        addEntry(s, 0x1018, 1, R, 7, 32, "Vendor ID", &s->identity[0]);
        addEntry(s, 0x1018, 2, R, 7, 32, "Product code", &s->identity[4]);
        addEntry(s, 0x1018, 3, R, 7, 32, "Revision", &s->identity[8]);
        addEntry(s, 0x1018, 4, R, 7, 32, "Serial number", &s->identity[12]);
        addEntry(s, 0x1600, 0, R, 5, 8, "Out", &s->sub0[1]);
        addEntry(s, 0x1600, 1, R, 7, 32, "SubIndex 001", &s->pdoMap[0]);
        addEntry(s, 0x1600, 2, R, 7, 32, "SubIndex 002", &s->pdoMap[4]);
        addEntry(s, 0x1A00, 0, R, 5, 8, "In", &s->sub0[2]);
        addEntry(s, 0x1A00, 1, R, 7, 32, "SubIndex 001", &s->pdoMap[8]);
        addEntry(s, 0x1C00, 0, R, 5, 8, "Sync manager type", &s->sub0[3]);
        addEntry(s, 0x1C00, 1, R, 5, 8, "SubIndex 001", &s->smType[0]);
        addEntry(s, 0x1C00, 2, R, 5, 8, "SubIndex 002", &s->smType[1]);
        addEntry(s, 0x1C00, 3, R, 5, 8, "SubIndex 003", &s->smType[2]);
        addEntry(s, 0x1C00, 4, R, 5, 8, "SubIndex 004", &s->smType[3]);
        addEntry(s, 0x1C12, 0, R, 5, 8, "RxPDO assign", &s->sub0[4]);
        addEntry(s, 0x1C12, 1, R, 6, 16, "SubIndex 001", &s->smAssign[0]);
        addEntry(s, 0x1C13, 0, R, 5, 8, "TxPDO assign", &s->sub0[5]);
        addEntry(s, 0x1C13, 1, R, 6, 16, "SubIndex 001", &s->smAssign[2]);
        addEntry(s, 0x6000, 0, R, 5, 8, "Inputs", &s->sub0[8]);
        addEntry(s, 0x6000, 1, R, 6, 16, "In0", s->in);
        addEntry(s, 0x7000, 0, R, 5, 8, "Outputs", &s->sub0[9]);
        addEntry(s, 0x7000, 1, RW, 5, 8, "Out0", &s->out[0]);
        addEntry(s, 0x7000, 2, RW, 5, 8, "Out1", &s->out[1]);
    }
    g_busReady = 1;
}

static SimSlave *busById(uint32_t id) { return id < BUS_SLAVES ? &g_bus[id] : NULL; }
static uint16_t station(const SimSlave *s) { return rd16(&s->esc[0x0010]); }
static uint8_t alState(const SimSlave *s) { return (uint8_t)(s->esc[0x0130] & 0x0F); }

static int busIndexByStation(uint16_t addr)
{
    for (int i = 0; i < BUS_SLAVES; i++)
        if (station(&g_bus[i]) == addr) return i;
    return -1;
}

/* fixed addressing names a station address, auto-increment addressing the negated position */
static SimSlave *busByAddress(BOOL32 fixed, uint16_t addr)
{
    if (fixed) {
        int i = busIndexByStation(addr);
        return i < 0 ? NULL : &g_bus[i];
    }
    return busById((uint16_t)(0 - addr));
}

static int cfgIndexForBus(int busIdx)
{
    for (int c = 0; c < g_cfgCount; c++)
        if ((uint16_t)(0 - g_cfg[c].autoIncAddr) == busIdx) return c;
    return -1;
}

static int identityMatches(const CfgSlave *c, const SimSlave *s)
{
    return c->vendor == s->vendor && c->product == s->product && c->revision == s->revision;
}

/* ------------------------------------------------------------------------------------------ */
/* AL state machine of a slave (ESC side) and the master's stepping through it                 */

static int alRequest(SimSlave *s, uint8_t req)
{
    uint8_t cur = alState(s);
    int valid = req == ST_INIT || req == ST_PREOP || req == ST_BOOT || req == ST_SAFEOP || req == ST_OP;
    wr16(&s->esc[0x0120], req);
    /* bootstrap is entered from INIT only and left to INIT only; upward steps go one at a time */
    if (valid && req == ST_BOOT && cur != ST_INIT && cur != ST_BOOT) valid = 0;
    if (valid && cur == ST_BOOT && req != ST_INIT && req != ST_BOOT) valid = 0;
    if (valid && req != ST_BOOT && cur != ST_BOOT && req > cur &&
        !((cur == ST_INIT && req == ST_PREOP) || (cur == ST_PREOP && req == ST_SAFEOP) ||
          (cur == ST_SAFEOP && req == ST_OP)))
        valid = 0;
    if (!valid) {
        wr16(&s->esc[0x0130], (uint16_t)(cur | 0x10));
        wr16(&s->esc[0x0134], 0x0011);     /* invalid requested state change */
        return 0;
    }
    wr16(&s->esc[0x0130], req);
    wr16(&s->esc[0x0134], 0);
    return 1;
}

static uint32_t slaveGoto(SimSlave *s, uint8_t target)
{
    static const uint8_t up[] = { ST_PREOP, ST_SAFEOP, ST_OP };
    if (target == ST_BOOT) return alRequest(s, ST_BOOT) ? EC_NOERROR : EC_SLAVE_ERROR;
    if (alState(s) == ST_BOOT && !alRequest(s, ST_INIT)) return EC_SLAVE_ERROR;
    if (target <= alState(s)) return alRequest(s, target) ? EC_NOERROR : EC_SLAVE_ERROR;
    for (int k = 0; k < 3; k++)
        if (up[k] > alState(s) && up[k] <= target && !alRequest(s, up[k])) return EC_SLAVE_ERROR;
    return EC_NOERROR;
}

/* ------------------------------------------------------------------------------------------ */
/* configuration: a small reader for the ENI elements the master needs                         */

static const char *findTag(const char *p, const char *end, const char *tag)
{
    size_t n = strlen(tag);
    for (; p && p + n + 1 < end; p++) {
        p = memchr(p, '<', (size_t)(end - p));
        if (!p) return NULL;
        if (strncmp(p + 1, tag, n) == 0 && (p[n + 1] == '>' || p[n + 1] == ' ' || p[n + 1] == '/')) {
            const char *gt = memchr(p, '>', (size_t)(end - p));
            return gt ? gt + 1 : NULL;
        }
    }
    return NULL;
}

static const char *endTag(const char *p, const char *end, const char *tag)
{
    char close[64];
    snprintf(close, sizeof(close), "</%s>", tag);
    size_t n = strlen(close);
    for (; p && p + n <= end; p++)
        if (*p == '<' && strncmp(p, close, n) == 0) return p;
    return end;
}

static int tagText(const char *p, const char *end, const char *tag, char *buf, size_t n)
{
    const char *s = findTag(p, end, tag);
    if (!s) return 0;
    const char *e = endTag(s, end, tag);
    size_t len = (size_t)(e - s) < n - 1 ? (size_t)(e - s) : n - 1;
    memcpy(buf, s, len);
    buf[len] = 0;
    return 1;
}

static uint32_t tagNum(const char *p, const char *end, const char *tag, uint32_t dflt)
{
    char buf[32];
    if (!tagText(p, end, tag, buf, sizeof(buf))) return dflt;
    if (buf[0] == '#' && (buf[1] == 'x' || buf[1] == 'X')) return (uint32_t)strtoul(buf + 2, NULL, 16);
    return (uint32_t)strtoul(buf, NULL, 10);
}

static uint16_t dataTypeCode(const char *t)
{
    static const struct { const char *name; uint16_t code; } map[] = {
        { "BOOL", 1 }, { "BIT", 1 }, { "SINT", 2 }, { "INT", 3 }, { "DINT", 4 }, { "USINT", 5 },
        { "BYTE", 5 }, { "UINT", 6 }, { "WORD", 6 }, { "UDINT", 7 }, { "DWORD", 7 }, { "REAL", 8 },
        { "LREAL", 17 }, { "LINT", 21 }, { "ULINT", 27 }
    };
    for (size_t i = 0; i < sizeof(map) / sizeof(map[0]); i++)
        if (strcmp(t, map[i].name) == 0) return map[i].code;
    return 0;
}

static void readVariables(const char *p, const char *end, int input)
{
    const char *v;
    while ((v = findTag(p, end, "Variable")) != NULL && g_varCount < MAX_VARS) {
        const char *ve = endTag(v, end, "Variable");
        CfgVar *var = &g_vars[g_varCount++];
        char type[32] = "";
        memset(var, 0, sizeof(*var));
        tagText(v, ve, "Name", var->name, sizeof(var->name));
        tagText(v, ve, "DataType", type, sizeof(type));
        var->dataType = dataTypeCode(type);
        var->bitSize = (int32_t)tagNum(v, ve, "BitSize", 0);
        var->bitOffs = (int32_t)tagNum(v, ve, "BitOffs", 0);
        var->input = input;
        p = ve;
    }
}

static void allocImage(uint32_t inSize, uint32_t outSize)
{
    free(g_pdIn); free(g_pdOut);
    g_pdInSize = inSize; g_pdOutSize = outSize;
    g_pdIn = calloc(inSize ? inSize : 1, 1);
    g_pdOut = calloc(outSize ? outSize : 1, 1);
    g_forcedCount = 0;
}

static uint32_t crc32(const uint8_t *data, uint32_t len)
{
    uint32_t crc = 0xFFFFFFFFu;
    for (uint32_t i = 0; i < len; i++) {
        crc ^= data[i];
        for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (0u - (crc & 1)));
    }
    return ~crc;
}

static uint32_t configureFromEni(const char *xml, uint32_t len)
{
    const char *end = xml + len, *cfg = findTag(xml, end, "Config");
    if (!cfg) return EC_INVALIDDATA;
    const char *cfgEnd = endTag(cfg, end, "Config"), *p = cfg, *s;
    g_cfgCount = 0; g_varCount = 0;
    while ((s = findTag(p, cfgEnd, "Slave")) != NULL && g_cfgCount < MAX_CFG_SLAVES) {
        const char *se = endTag(s, cfgEnd, "Slave");
        const char *info = findTag(s, se, "Info"), *infoEnd = info ? endTag(info, se, "Info") : se;
        CfgSlave *c = &g_cfg[g_cfgCount++];
        memset(c, 0, sizeof(*c));
        if (info) {
            tagText(info, infoEnd, "Name", c->name, sizeof(c->name));
            c->physAddr = (uint16_t)tagNum(info, infoEnd, "PhysAddr", 0);
            c->autoIncAddr = (uint16_t)tagNum(info, infoEnd, "AutoIncAddr", 0);
            c->vendor = tagNum(info, infoEnd, "VendorId", 0);
            c->product = tagNum(info, infoEnd, "ProductCode", 0);
            c->revision = tagNum(info, infoEnd, "RevisionNo", 0);
            c->serial = tagNum(info, infoEnd, "SerialNo", 0);
        }
        const char *pd = findTag(s, se, "ProcessData");
        if (pd) {
            const char *pdEnd = endTag(pd, se, "ProcessData");
            const char *send = findTag(pd, pdEnd, "Send"), *recv = findTag(pd, pdEnd, "Recv");
            if (send) {
                const char *e = endTag(send, pdEnd, "Send");
                c->outOffs = tagNum(send, e, "BitStart", 0); c->outSize = tagNum(send, e, "BitLength", 0);
            }
            if (recv) {
                const char *e = endTag(recv, pdEnd, "Recv");
                c->inOffs = tagNum(recv, e, "BitStart", 0); c->inSize = tagNum(recv, e, "BitLength", 0);
            }
        }
        c->mailbox = findTag(s, se, "Mailbox") != NULL;
        p = se;
    }
    uint32_t inBytes = 0, outBytes = 0;
    const char *img = findTag(cfg, cfgEnd, "ProcessImage");
    if (img) {
        const char *imgEnd = endTag(img, cfgEnd, "ProcessImage");
        const char *in = findTag(img, imgEnd, "Inputs"), *out = findTag(img, imgEnd, "Outputs");
        if (in) {
            const char *e = endTag(in, imgEnd, "Inputs");
            inBytes = tagNum(in, e, "ByteSize", 0);
            readVariables(in, e, 1);
        }
        if (out) {
            const char *e = endTag(out, imgEnd, "Outputs");
            outBytes = tagNum(out, e, "ByteSize", 0);
            readVariables(out, e, 0);
        }
    }
    const char *cyc = findTag(cfg, cfgEnd, "Cyclic");
    if (cyc) g_cycleTimeUs = tagNum(cyc, endTag(cyc, cfgEnd, "Cyclic"), "CycleTime", g_cycleTimeUs);
    allocImage(inBytes, outBytes);
    g_configCrc = crc32((const uint8_t *)xml, len);
    return EC_NOERROR;
}

/* a generated configuration names the slaves found on the bus, without process data */
static void configureFromBus(void)
{
    g_cfgCount = 0; g_varCount = 0;
    for (int i = 0; i < BUS_SLAVES; i++) {
        CfgSlave *c = &g_cfg[g_cfgCount++];
        memset(c, 0, sizeof(*c));
        snprintf(c->name, sizeof(c->name), "Slave_%03d", i + 1);
        c->physAddr = (uint16_t)(1001 + i);
        c->autoIncAddr = (uint16_t)(0 - i);
        c->vendor = g_bus[i].vendor; c->product = g_bus[i].product;
        c->revision = g_bus[i].revision; c->serial = g_bus[i].serial;
        c->mailbox = 1;
    }
    allocImage(0, 0);
    g_configCrc = 0;
}

/* the scan assigns the configured station addresses and compares the bus with the configuration */
static void scanBus(void)
{
    int mismatch = 0;
    for (int i = 0; i < BUS_SLAVES; i++) {
        int c = cfgIndexForBus(i);
        wr16(&g_bus[i].esc[0x0010], (uint16_t)(c >= 0 ? g_cfg[c].physAddr : 1001 + i));
        wr16(&g_bus[i].esc[0x0110], (uint16_t)(0x0210 | (i + 1 < BUS_SLAVES ? 0x0820 : 0)));
        if (g_configured && (c < 0 || !identityMatches(&g_cfg[c], &g_bus[i]))) mismatch = 1;
    }
    if (g_configured && g_cfgCount != BUS_SLAVES) mismatch = 1;
    g_scanCount = BUS_SLAVES;
    g_scanResult = mismatch ? EC_BUSCONFIG_MISMATCH : EC_NOERROR;
}

/* ------------------------------------------------------------------------------------------ */
/* process data                                                                                */

static void copyBits(uint8_t *dst, uint32_t dstBit, const uint8_t *src, uint32_t srcBit, uint32_t bits)
{
    for (uint32_t k = 0; k < bits; k++) {
        uint32_t sb = srcBit + k, db = dstBit + k;
        if ((src[sb / 8] >> (sb % 8)) & 1) dst[db / 8] |= (uint8_t)(1 << (db % 8));
        else dst[db / 8] &= (uint8_t)~(1 << (db % 8));
    }
}

static void applyForced(int input)
{
    for (int f = 0; f < g_forcedCount; f++) {
        Forced *fd = &g_forced[f];
        uint32_t size = input ? g_pdInSize : g_pdOutSize;
        if (fd->input == input && (fd->bitOffs + fd->bitLen + 7) / 8 <= size)
            copyBits(input ? g_pdIn : g_pdOut, fd->bitOffs, fd->data, 0, fd->bitLen);
    }
}

/* one cycle: outputs go to slaves in OP, the device wires its outputs back as inputs, inputs of
   slaves in SAFEOP and OP come back into the process image */
static void cycle(void)
{
    applyForced(0);
    for (int i = 0; i < BUS_SLAVES; i++) {
        SimSlave *s = &g_bus[i];
        int c = cfgIndexForBus(i);
        if (c < 0 || !identityMatches(&g_cfg[c], s)) continue;
        CfgSlave *cs = &g_cfg[c];
        uint32_t outBits = cs->outSize < 8 * PD_BYTES ? cs->outSize : 8 * PD_BYTES;
        uint32_t inBits = cs->inSize < 8 * PD_BYTES ? cs->inSize : 8 * PD_BYTES;
        if (alState(s) == ST_OP && (cs->outOffs + outBits + 7) / 8 <= g_pdOutSize)
            copyBits(s->out, 0, g_pdOut, cs->outOffs, outBits);
        memcpy(s->in, s->out, PD_BYTES);
        if ((alState(s) == ST_SAFEOP || alState(s) == ST_OP) && (cs->inOffs + inBits + 7) / 8 <= g_pdInSize)
            copyBits(g_pdIn, cs->inOffs, s->in, 0, inBits);
    }
    applyForced(1);
    g_cyclicFrames++;
}

/* ------------------------------------------------------------------------------------------ */
/* generic exports                                                                             */

EXPORT void ecEnableTranslation(void *pfTranslation) { (void)pfTranslation; }
EXPORT void ecSetInstallDir(const char *installDir) { (void)installDir; }

EXPORT uint32_t ecGetDefaultValue(uint32_t defVal)
{
    switch (defVal) {
    case 0: return MASTER_VERSION;
    case 1: return MASTER_SIGNATURE;
    case 2: return INVALID_SLAVE_ID;
    case 3: return MASTER_SLAVE_ID;
    case 4: return MAX_INSTANCES;
    }
    return 0;
}

EXPORT uint32_t ecGetText2(uint32_t dwTextId, EC_STRING_HLP *data)
{
    static const struct { uint32_t code; const char *text; } texts[] = {
        { EC_NOERROR, "No error" }, { EC_NOTSUPPORTED, "Not supported" },
        { EC_INVALIDINDEX, "Invalid index" }, { EC_INVALIDOFFSET, "Invalid offset" },
        { EC_INVALIDSIZE, "Invalid size" }, { EC_INVALIDDATA, "Invalid data" },
        { EC_NOMEMORY, "Not enough memory" }, { EC_INVALIDPARM, "Invalid parameter" },
        { EC_NOTFOUND, "Not found" }, { EC_INVALIDSTATE, "Invalid state" },
        { EC_BUSCONFIG_MISMATCH, "Bus configuration mismatch" },
        { EC_SLAVE_ERROR, "Slave error: state change refused" },
        { EC_SDO_ABORTCODE_READONLY, "SDO abort: object is read only" },
        { EC_SDO_ABORTCODE_INDEX, "SDO abort: object does not exist" },
        { EC_SDO_ABORTCODE_DATA_SIZE, "SDO abort: data size does not match" },
        { EC_FOE_ERRCODE_NOTFOUND, "FoE: file not found" }, { EC_FOE_ERRCODE_DISKFULL, "FoE: disk full" }
    };
    for (size_t i = 0; i < sizeof(texts) / sizeof(texts[0]); i++)
        if (texts[i].code == dwTextId) {
            copyStr(data->Data, sizeof(data->Data), texts[i].text);
            return EC_NOERROR;
        }
    return EC_NOTFOUND;
}

EXPORT uint32_t ecInit(uint32_t dwMasterID, BOOL32 fRasClient, uint32_t *pdwInternalID)
{
    if (fRasClient) return EC_NOTSUPPORTED;   /* no remote access server is simulated */
    if (dwMasterID >= MAX_INSTANCES) return EC_INVALIDPARM;
    LOCK();
    if (!g_busReady) buildBus();
    g_initDone = 1;
    UNLOCK();
    *pdwInternalID = dwMasterID;
    return EC_NOERROR;
}

EXPORT void ecDone(uint32_t dwInstanceID) { (void)dwInstanceID; LOCK(); g_initDone = 0; UNLOCK(); }

EXPORT uint32_t ecInitMaster2(uint32_t dwInstanceID, INIT_MASTER_PARMS *pParms)
{
    (void)dwInstanceID;
    if (pParms->dwSignature != MASTER_SIGNATURE) return EC_INVALIDPARM;
    LOCK();
    if (!g_initDone) { UNLOCK(); return EC_INVALIDSTATE; }
    g_cycleTimeUs = pParms->dwBusCycleTimeUsec ? pParms->dwBusCycleTimeUsec : 1000;
    g_maxBusSlaves = pParms->dwMaxBusSlaves ? pParms->dwMaxBusSlaves : 256;
    buildBus();
    g_masterInit = 1; g_configured = 0; g_cfgCount = 0; g_varCount = 0;
    g_masterState = ST_INIT; g_scanResult = EC_NOTFOUND;
    g_cyclicFrames = g_acyclicFrames = 0;
    allocImage(0, 0);
    UNLOCK();
    return EC_NOERROR;
}

EXPORT uint32_t ecDeinitMaster(uint32_t dwInstanceID)
{
    (void)dwInstanceID;
    LOCK();
    uint32_t res = g_masterInit ? EC_NOERROR : EC_INVALIDSTATE;
    g_masterInit = 0; g_configured = 0; g_masterState = 0;
    for (int t = 0; t < MAX_TFERS; t++) { free(g_tfers[t].buf); memset(&g_tfers[t], 0, sizeof(MbxTfer)); }
    UNLOCK();
    return res;
}

EXPORT uint32_t RegisterClient(uint32_t dwInstanceID, REGISTERPARMS *pParams, REGISTERRESULTS *pRegRes)
{
    (void)dwInstanceID; (void)pParams;
    LOCK();
    if (!g_masterInit) { UNLOCK(); return EC_INVALIDSTATE; }
    pRegRes->dwClntId = (uint32_t)++g_clientId;
    pRegRes->pbyPDIn = g_pdIn; pRegRes->dwPDInSize = g_pdInSize;
    pRegRes->pbyPDOut = g_pdOut; pRegRes->dwPDOutSize = g_pdOutSize;
    UNLOCK();
    return EC_NOERROR;
}

EXPORT uint32_t UnregisterClient(uint32_t dwInstanceID, uint32_t dwClntId)
{
    (void)dwInstanceID;
    return dwClntId != 0 && dwClntId <= (uint32_t)g_clientId ? EC_NOERROR : EC_INVALIDPARM;
}

EXPORT uint32_t ecExecDefaultJob(uint32_t dwInstanceID, uint32_t eUserJob, uint32_t *pvParam)
{
    (void)dwInstanceID;
    LOCK();
    if (!g_masterInit) { UNLOCK(); return EC_INVALIDSTATE; }
    if (eUserJob == 1) *pvParam = 1;                 /* previous cycle's frames all processed */
    else if (eUserJob == 2 || eUserJob == 5) cycle(); /* send cyclic frames */
    else if (eUserJob == 4) g_acyclicFrames++;
    UNLOCK();
    return EC_NOERROR;
}

/* ------------------------------------------------------------------------------------------ */
/* configuration and scan                                                                      */

EXPORT uint32_t ecConfigureMaster(uint32_t dwInstanceID, uint32_t eCnfType, const uint8_t *pbyCnfData, uint32_t len)
{
    (void)dwInstanceID;
    uint32_t res = EC_NOERROR;
    LOCK();
    if (!g_masterInit) { UNLOCK(); return EC_INVALIDSTATE; }
    if (eCnfType == 2 || eCnfType == 3 || eCnfType == 4) configureFromBus();
    else if (pbyCnfData && len) res = configureFromEni((const char *)pbyCnfData, len);
    else res = EC_INVALIDPARM;
    if (res == EC_NOERROR) {
        g_configured = 1;
        for (int i = 0; i < BUS_SLAVES; i++) slaveGoto(&g_bus[i], ST_INIT);
        g_masterState = ST_INIT;
        g_scanResult = EC_NOTFOUND;
    }
    UNLOCK();
    return res;
}

EXPORT uint32_t ecDcmConfigure(uint32_t dwInstanceID, void *pDcmConfig, uint32_t dwInSyncTimeout)
{
    (void)dwInstanceID; (void)pDcmConfig; (void)dwInSyncTimeout;
    return g_configured ? EC_NOERROR : EC_INVALIDSTATE;
}

EXPORT uint32_t ecGetCyclicConfigInfo(uint32_t dwInstanceID, uint32_t idx, CYC_CONFIG_DESC *desc)
{
    (void)dwInstanceID;
    if (!g_configured) return EC_INVALIDSTATE;
    if (idx > 0) return EC_INVALIDINDEX;
    desc->dwNumCycEntries = 1; desc->dwTaskId = 0; desc->dwPriority = 0; desc->dwCycleTime = g_cycleTimeUs;
    return EC_NOERROR;
}

EXPORT uint32_t ecSetBusCnfReadProp(uint32_t dwInstanceID, uint32_t entry, uint32_t dwTimeout)
{
    (void)dwInstanceID; (void)dwTimeout;
    return entry == 0x000C ? EC_NOERROR : EC_INVALIDPARM;  /* the revision is read from EEPROM */
}

EXPORT uint32_t ecScanBus(uint32_t dwInstanceID, uint32_t dwTimeout)
{
    (void)dwInstanceID; (void)dwTimeout;
    LOCK();
    if (!g_masterInit) { UNLOCK(); return EC_INVALIDSTATE; }
    scanBus();
    uint32_t res = g_scanResult;
    UNLOCK();
    return res;
}

EXPORT uint32_t ecRescueScan(uint32_t dwInstanceID, uint32_t dwTimeout) { return ecScanBus(dwInstanceID, dwTimeout); }

EXPORT uint32_t ecGetScanBusStatus(uint32_t dwInstanceID, SB_STATUS_NTFY_DESC *st)
{
    (void)dwInstanceID;
    LOCK();
    st->dwResultCode = g_scanResult; st->dwSlaveCount = g_scanCount;
    UNLOCK();
    return g_masterInit ? EC_NOERROR : EC_INVALIDSTATE;
}

EXPORT uint32_t ecGetNumConnectedSlaves(uint32_t dwInstanceID)
{
    (void)dwInstanceID;
    return g_masterInit ? BUS_SLAVES : 0;
}

EXPORT uint32_t ecGetSlaveId(uint32_t dwInstanceID, uint16_t wStationAddress)
{
    (void)dwInstanceID;
    LOCK();
    int i = busIndexByStation(wStationAddress);
    UNLOCK();
    return i < 0 ? INVALID_SLAVE_ID : (uint32_t)i;
}

static void fillBusInfo(int i, BUS_SLAVE_INFO *o)
{
    SimSlave *s = &g_bus[i];
    memset(o, 0, sizeof(*o));
    o->dwSlaveId = (uint32_t)i;
    for (int p = 0; p < 4; p++) o->adwPortSlaveIds[p] = INVALID_SLAVE_ID;
    if (i > 0) o->adwPortSlaveIds[0] = (uint32_t)(i - 1);
    if (i + 1 < BUS_SLAVES) o->adwPortSlaveIds[1] = (uint32_t)(i + 1);
    o->wAutoIncAddress = (uint16_t)(0 - i);
    o->dwVendorId = s->vendor; o->dwProductCode = s->product;
    o->dwRevisionNumber = s->revision; o->dwSerialNumber = s->serial;
    o->byESCType = s->esc[0]; o->byESCRevision = s->esc[1]; o->wESCBuild = rd16(&s->esc[2]);
    o->byPortDescriptor = s->esc[7]; o->wFeaturesSupported = rd16(&s->esc[8]);
    o->wStationAddress = station(s); o->wAliasAddress = rd16(&s->esc[0x12]);
    o->wAlStatus = rd16(&s->esc[0x130]); o->wAlStatusCode = rd16(&s->esc[0x134]);
    o->wMbxSupportedProtocols = s->eeprom[0x1C]; o->wDlStatus = rd16(&s->esc[0x110]);
    o->wPrevPort = i > 0 ? 1 : 0;
}

EXPORT uint32_t ecGetBusSlaveInfo(uint32_t dwInstanceID, BOOL32 bStationAddress, uint16_t addr, BUS_SLAVE_INFO *o)
{
    (void)dwInstanceID;
    LOCK();
    SimSlave *s = g_masterInit ? busByAddress(bStationAddress, addr) : NULL;
    if (s) fillBusInfo((int)(s - g_bus), o);
    UNLOCK();
    return s ? EC_NOERROR : EC_NOTFOUND;
}

EXPORT uint32_t ecGetSlaveInfo(uint32_t dwInstanceID, BOOL32 bFixed, uint16_t addr, GET_SLAVE_INFO *o)
{
    (void)dwInstanceID;
    LOCK();
    SimSlave *s = g_masterInit ? busByAddress(bFixed, addr) : NULL;
    if (s) {
        int i = (int)(s - g_bus), c = cfgIndexForBus(i);
        BUS_SLAVE_INFO b;
        fillBusInfo(i, &b);
        memset(o, 0, sizeof(*o));
        o->dwVendorId = b.dwVendorId; o->dwProductCode = b.dwProductCode;
        o->dwRevisionNumber = b.dwRevisionNumber; o->dwSerialNumber = b.dwSerialNumber;
        o->wAliasAddress = b.wAliasAddress; o->wPhysAddress = b.wStationAddress;
        if (c >= 0) {
            o->dwPdOffsIn = g_cfg[c].inOffs; o->dwPdSizeIn = g_cfg[c].inSize;
            o->dwPdOffsOut = g_cfg[c].outOffs; o->dwPdSizeOut = g_cfg[c].outSize;
            o->wCfgPhyAddress = g_cfg[c].physAddr;
            copyStr(o->abyDeviceName, sizeof(o->abyDeviceName), g_cfg[c].name);
        }
        o->bIsMailboxSlave = 1; o->dwMbxOutSize = s->eeprom[0x19]; o->dwMbxInSize = s->eeprom[0x1B];
        o->byPortDescriptor = b.byPortDescriptor; o->byESCType = b.byESCType;
        o->wSupportedMbxProtocols = b.wMbxSupportedProtocols;
        o->wAlStatusValue = b.wAlStatus; o->wAlStatusCode = b.wAlStatusCode;
        o->bIsPresent = 1; o->dwSlaveId = (uint32_t)i;
        memcpy(o->aPortSlaveIds, b.adwPortSlaveIds, sizeof(o->aPortSlaveIds));
    }
    UNLOCK();
    return s ? EC_NOERROR : EC_NOTFOUND;
}

static int cfgByAddress(BOOL32 bStation, uint16_t addr)
{
    for (int c = 0; c < g_cfgCount; c++)
        if (bStation ? g_cfg[c].physAddr == addr : g_cfg[c].autoIncAddr == addr) return c;
    return -1;
}

static int countVars(int c, int input)
{
    CfgSlave *cs = &g_cfg[c];
    int n = 0;
    for (int v = 0; v < g_varCount; v++) {
        uint32_t offs = input ? cs->inOffs : cs->outOffs, size = input ? cs->inSize : cs->outSize;
        if (g_vars[v].input == input && (uint32_t)g_vars[v].bitOffs >= offs &&
            (uint32_t)g_vars[v].bitOffs < offs + size) n++;
    }
    return n;
}

EXPORT uint32_t ecGetCfgSlaveInfo(uint32_t dwInstanceID, BOOL32 bStationAddress, uint16_t addr, CFG_SLAVE_INFO *o)
{
    (void)dwInstanceID;
    LOCK();
    int c = g_configured ? cfgByAddress(bStationAddress, addr) : -1;
    if (c >= 0) {
        CfgSlave *cs = &g_cfg[c];
        int busIdx = (uint16_t)(0 - cs->autoIncAddr);
        int present = busIdx < BUS_SLAVES && identityMatches(cs, &g_bus[busIdx]);
        memset(o, 0, sizeof(*o));
        o->dwSlaveId = present ? (uint32_t)busIdx : INVALID_SLAVE_ID;
        copyStr(o->abyDeviceName, sizeof(o->abyDeviceName), cs->name);
        o->bIsPresent = present;
        o->dwVendorId = cs->vendor; o->dwProductCode = cs->product;
        o->dwRevisionNumber = cs->revision; o->dwSerialNumber = cs->serial;
        o->wStationAddress = cs->physAddr; o->wAutoIncAddress = cs->autoIncAddr;
        o->dwPdOffsIn = cs->inOffs; o->dwPdSizeIn = cs->inSize;
        o->dwPdOffsOut = cs->outOffs; o->dwPdSizeOut = cs->outSize;
        o->wNumProcessVarsInp = (uint16_t)countVars(c, 1);
        o->wNumProcessVarsOutp = (uint16_t)countVars(c, 0);
        if (c > 0) { o->wPrevStationAddress = g_cfg[c - 1].physAddr; o->wPrevPort = 1; }
        o->byPortDescriptor = 0x0F;
    }
    UNLOCK();
    return c >= 0 ? EC_NOERROR : EC_NOTFOUND;
}

/* variables of one slave, found by the station address of its configuration (0: none) */
static uint32_t varInfo(BOOL32 fixed, uint16_t addr, int input, uint16_t wanted, void *entries, int ex,
                        uint16_t *read, uint16_t *numOf)
{
    LOCK();
    int c = -1;
    if (g_configured) {
        if (fixed) c = cfgByAddress(1, addr);
        else c = cfgByAddress(0, addr);
    }
    if (!fixed || addr != 0) {
        if (c < 0) { UNLOCK(); return g_configured ? EC_NOTFOUND : EC_INVALIDSTATE; }
    }
    uint16_t n = 0;
    for (int v = 0; v < g_varCount && c >= 0; v++) {
        CfgSlave *cs = &g_cfg[c];
        uint32_t offs = input ? cs->inOffs : cs->outOffs, size = input ? cs->inSize : cs->outSize;
        CfgVar *var = &g_vars[v];
        if (var->input != input || (uint32_t)var->bitOffs < offs || (uint32_t)var->bitOffs >= offs + size)
            continue;
        if (entries && n < wanted) {
            if (ex) {
                PROCESS_VAR_INFO_EX *e = (PROCESS_VAR_INFO_EX *)entries + n;
                memset(e, 0, sizeof(*e));
                copyStr(e->szName, sizeof(e->szName), var->name);
                e->wDataType = var->dataType; e->wFixedAddr = cs->physAddr;
                e->nBitSize = var->bitSize; e->nBitOffs = var->bitOffs; e->bIsInputData = input;
            } else {
                PROCESS_VAR_INFO *e = (PROCESS_VAR_INFO *)entries + n;
                memset(e, 0, sizeof(*e));
                copyStr(e->szName, sizeof(e->szName), var->name);
                e->wDataType = var->dataType; e->wFixedAddr = cs->physAddr;
                e->nBitSize = var->bitSize; e->nBitOffs = var->bitOffs; e->bIsInputData = input;
            }
        }
        n++;
    }
    if (numOf) *numOf = n;
    if (read) *read = n < wanted ? n : wanted;
    UNLOCK();
    return EC_NOERROR;
}

EXPORT uint32_t ecGetSlaveInpVarInfoNumOf(uint32_t i, BOOL32 f, uint16_t a, uint16_t *n) { (void)i; return varInfo(f, a, 1, 0, NULL, 0, NULL, n); }
EXPORT uint32_t ecGetSlaveOutpVarInfoNumOf(uint32_t i, BOOL32 f, uint16_t a, uint16_t *n) { (void)i; return varInfo(f, a, 0, 0, NULL, 0, NULL, n); }
EXPORT uint32_t ecGetSlaveInpVarInfo(uint32_t i, BOOL32 f, uint16_t a, uint16_t w, void *e, uint16_t *r) { (void)i; return varInfo(f, a, 1, w, e, 0, r, NULL); }
EXPORT uint32_t ecGetSlaveOutpVarInfo(uint32_t i, BOOL32 f, uint16_t a, uint16_t w, void *e, uint16_t *r) { (void)i; return varInfo(f, a, 0, w, e, 0, r, NULL); }
EXPORT uint32_t ecGetSlaveInpVarInfoEx(uint32_t i, BOOL32 f, uint16_t a, uint16_t w, void *e, uint16_t *r) { (void)i; return varInfo(f, a, 1, w, e, 1, r, NULL); }
EXPORT uint32_t ecGetSlaveOutpVarInfoEx(uint32_t i, BOOL32 f, uint16_t a, uint16_t w, void *e, uint16_t *r) { (void)i; return varInfo(f, a, 0, w, e, 1, r, NULL); }

EXPORT uint32_t ecGetObjectByIdx(uint8_t *pInData, uint32_t dwIdx, uint32_t dwObjSize, void **pOutData)
{
    *pOutData = pInData + (size_t)dwIdx * dwObjSize;
    return EC_NOERROR;
}

EXPORT uint32_t ecGetSrcMacAddress(uint32_t dwInstanceID, ETHERNET_ADDRESS *mac)
{
    (void)dwInstanceID;
    static const uint8_t addr[6] = { 0x02, 0, 0, 0, 0, 0x01 };  /* locally administered */
    memcpy(mac->b, addr, 6);
    return g_masterInit ? EC_NOERROR : EC_INVALIDSTATE;
}

/* ------------------------------------------------------------------------------------------ */
/* states                                                                                      */

EXPORT uint32_t ecGetMasterState(uint32_t dwInstanceID) { (void)dwInstanceID; return g_masterState; }

EXPORT uint32_t ecSetMasterState(uint32_t dwInstanceID, uint32_t dwTimeout, uint32_t eReqState)
{
    (void)dwInstanceID; (void)dwTimeout;
    uint32_t res = EC_NOERROR;
    LOCK();
    if (!g_masterInit || !g_configured) res = EC_INVALIDSTATE;
    else if (eReqState != ST_INIT && eReqState != ST_PREOP && eReqState != ST_SAFEOP && eReqState != ST_OP)
        res = EC_INVALIDPARM;
    else if (eReqState > ST_INIT && g_scanResult == EC_BUSCONFIG_MISMATCH) res = EC_BUSCONFIG_MISMATCH;
    else {
        for (int c = 0; c < g_cfgCount && res == EC_NOERROR; c++) {
            int busIdx = (uint16_t)(0 - g_cfg[c].autoIncAddr);
            if (busIdx < BUS_SLAVES) res = slaveGoto(&g_bus[busIdx], (uint8_t)eReqState);
            else if (eReqState > ST_INIT) res = EC_BUSCONFIG_MISMATCH;
        }
        if (res == EC_NOERROR) g_masterState = eReqState;
    }
    UNLOCK();
    return res;
}

EXPORT uint32_t ecGetSlaveState(uint32_t dwInstanceID, uint32_t dwSlaveId, uint16_t *cur, uint16_t *req)
{
    (void)dwInstanceID;
    LOCK();
    SimSlave *s = g_masterInit ? busById(dwSlaveId) : NULL;
    if (s) { *cur = alState(s); *req = (uint16_t)(rd16(&s->esc[0x0120]) & 0x0F); }
    UNLOCK();
    return s ? EC_NOERROR : EC_NOTFOUND;
}

EXPORT uint32_t ecSetSlaveState(uint32_t dwInstanceID, uint32_t dwSlaveId, uint16_t wNewReqDevState, uint32_t dwTimeout)
{
    (void)dwInstanceID; (void)dwTimeout;
    LOCK();
    SimSlave *s = g_masterInit ? busById(dwSlaveId) : NULL;
    uint32_t res = s ? slaveGoto(s, (uint8_t)wNewReqDevState) : EC_NOTFOUND;
    UNLOCK();
    return res;
}

/* ------------------------------------------------------------------------------------------ */
/* registers, EEPROM, statistics                                                               */

static uint32_t regAccess(SimSlave *s, uint16_t offs, uint8_t *data, uint16_t len, int write)
{
    if ((uint32_t)offs + len > sizeof(s->esc)) return EC_INVALIDOFFSET;
    if (!write) { memcpy(data, &s->esc[offs], len); return EC_NOERROR; }
    for (uint16_t k = 0; k < len; k++) {
        uint16_t r = (uint16_t)(offs + k);
        if (r < 0x0010 || r == 0x0110 || r == 0x0111 || (r >= 0x0130 && r < 0x0136)) continue;  /* read only */
        s->esc[r] = data[k];
    }
    if (offs <= 0x0120 && offs + len > 0x0120) {
        uint16_t req = rd16(&s->esc[0x0120]);
        if (!alRequest(s, (uint8_t)(req & 0x0F))) return EC_SLAVE_ERROR;
    }
    return EC_NOERROR;
}

static uint32_t slaveRegister(BOOL32 fixed, uint16_t addr, uint16_t offs, uint8_t *data, uint16_t len, int write)
{
    LOCK();
    SimSlave *s = g_masterInit ? busByAddress(fixed, addr) : NULL;
    uint32_t res = s ? regAccess(s, offs, data, len, write) : EC_NOTFOUND;
    g_acyclicFrames++;
    UNLOCK();
    return res;
}

EXPORT uint32_t ecReadSlaveRegister(uint32_t i, BOOL32 fixed, uint16_t addr, uint16_t offs, uint8_t *data, uint16_t len, uint32_t t)
{
    (void)i; (void)t;
    return slaveRegister(fixed, addr, offs, data, len, 0);
}

EXPORT uint32_t ecWriteSlaveRegister(uint32_t i, BOOL32 fixed, uint16_t addr, uint16_t offs, uint8_t *data, uint16_t len, uint32_t t)
{
    (void)i; (void)t;
    return slaveRegister(fixed, addr, offs, data, len, 1);
}

/* commands of EtherCAT: 4 FPRD, 5 FPWR, 7 BRD, 8 BWR */
EXPORT uint32_t ecTferSingleRawCmd(uint32_t i, uint32_t dwSlaveId, uint8_t cmd, uint32_t memAddr, uint8_t *data, uint16_t len, uint32_t t)
{
    (void)i; (void)t;
    uint32_t res = EC_NOERROR;
    LOCK();
    if (!g_masterInit) res = EC_INVALIDSTATE;
    else if (cmd == 8 || cmd == 7) {
        for (int k = 0; k < BUS_SLAVES && res == EC_NOERROR; k++)
            res = regAccess(&g_bus[k], (uint16_t)memAddr, data, len, cmd == 8);
    } else if (cmd == 4 || cmd == 5) {
        SimSlave *s = busById(dwSlaveId);
        res = s ? regAccess(s, (uint16_t)memAddr, data, len, cmd == 5) : EC_NOTFOUND;
    } else res = EC_NOTSUPPORTED;
    UNLOCK();
    return res;
}

EXPORT uint32_t ecReadSlaveIdentification(uint32_t i, BOOL32 fixed, uint16_t addr, uint16_t wAdo, uint16_t *value, uint32_t t)
{
    (void)i; (void)t;
    LOCK();
    SimSlave *s = g_masterInit ? busByAddress(fixed, addr) : NULL;
    uint32_t res = !s ? EC_NOTFOUND : (uint32_t)wAdo + 2 > sizeof(s->esc) ? EC_INVALIDOFFSET : EC_NOERROR;
    if (res == EC_NOERROR) *value = rd16(&s->esc[wAdo]);
    UNLOCK();
    return res;
}

EXPORT uint32_t ecReadSlaveEEPRom(uint32_t i, BOOL32 fixed, uint16_t addr, uint16_t start, uint16_t *words, uint32_t len, uint32_t *numOut, uint32_t t)
{
    (void)i; (void)t;
    LOCK();
    SimSlave *s = g_masterInit ? busByAddress(fixed, addr) : NULL;
    uint32_t res = !s ? EC_NOTFOUND : start >= EEP_WORDS ? EC_INVALIDOFFSET : EC_NOERROR;
    if (res == EC_NOERROR) {
        uint32_t n = start + len > EEP_WORDS ? (uint32_t)EEP_WORDS - start : len;
        memcpy(words, &s->eeprom[start], n * 2);
        *numOut = n;
    }
    UNLOCK();
    return res;
}

EXPORT uint32_t ecWriteSlaveEEPRom(uint32_t i, BOOL32 fixed, uint16_t addr, uint16_t start, uint16_t *words, uint32_t len, uint32_t t)
{
    (void)i; (void)t;
    LOCK();
    SimSlave *s = g_masterInit ? busByAddress(fixed, addr) : NULL;
    uint32_t res = !s ? EC_NOTFOUND : (uint32_t)start + len > EEP_WORDS ? EC_INVALIDSIZE : EC_NOERROR;
    if (res == EC_NOERROR) memcpy(&s->eeprom[start], words, len * 2);
    UNLOCK();
    return res;
}

EXPORT uint32_t ForceSlvStatCollection(uint32_t dwInstanceID) { (void)dwInstanceID; return g_masterInit ? EC_NOERROR : EC_INVALIDSTATE; }

/* the error counters are the ESC registers 0x0300..0x0313 */
EXPORT uint32_t ecGetSlvStatistics(uint32_t dwInstanceID, uint32_t dwSlaveId, SLVSTATISTICS_DESC *o)
{
    (void)dwInstanceID;
    LOCK();
    SimSlave *s = g_masterInit ? busById(dwSlaveId) : NULL;
    if (s) {
        for (int p = 0; p < 4; p++) {
            o->wRxErrorCounter[p] = rd16(&s->esc[0x0300 + 2 * p]);
            o->byFwdRxErrorCounter[p] = s->esc[0x0308 + p];
            o->byLostLinkCounter[p] = s->esc[0x0310 + p];
        }
        o->byEcatProcUnitErrorCounter = s->esc[0x030C];
        o->byPDIErrorCounter = s->esc[0x030D];
        o->wAlStatusCode = rd16(&s->esc[0x0134]);
    }
    UNLOCK();
    return s ? EC_NOERROR : EC_NOTFOUND;
}

/* ------------------------------------------------------------------------------------------ */
/* object dictionaries: the master's own and the slaves' CoE dictionaries                      */

EXPORT uint32_t SdoUploadMasterOd(uint32_t dwInstanceID, uint16_t idx, uint32_t dwTimeout, uint8_t *out, uint32_t size)
{
    (void)dwInstanceID; (void)dwTimeout;
    union { OBJ3XXX o3; OBJ8XXX o8; OBJ9XXX o9; OBJ2002 o2002; OBJ2020 o2020; OBJ2200 o2200; OBJF000 of; } u;
    size_t len = 0;
    uint32_t res = EC_NOERROR;
    memset(&u, 0, sizeof(u));
    LOCK();
    if (!g_masterInit) res = EC_INVALIDSTATE;
    else if ((idx & 0xF000) == 0x3000 || (idx & 0xF000) == 0x9000) {
        SimSlave *s = busById(idx & 0x0FFF);
        if (!s) res = EC_SDO_ABORTCODE_INDEX;
        else if ((idx & 0xF000) == 0x9000) {
            u.o9.wSubIndex0 = 6; u.o9.wFixedStationAddr = station(s);
            u.o9.dwVendorID = s->vendor; u.o9.dwProductCode = s->product;
            u.o9.dwRevision = s->revision; u.o9.dwSerial = s->serial; u.o9.wDLStatus = rd16(&s->esc[0x110]);
            len = sizeof(OBJ9XXX);
        } else {
            int i = idx & 0x0FFF, c = cfgIndexForBus(i);
            BUS_SLAVE_INFO b;
            fillBusInfo(i, &b);
            u.o3.wSubIndex0 = 49; u.o3.bEntryValid = 1;
            u.o3.dwVendorID = s->vendor; u.o3.dwProductCode = s->product;
            u.o3.dwRevisionNo = s->revision; u.o3.dwSerialNo = s->serial;
            if (c >= 0) copyStr(u.o3.szDeviceName, sizeof(u.o3.szDeviceName), g_cfg[c].name);
            u.o3.wAutoIncAddr = b.wAutoIncAddress; u.o3.wPhysAddr = b.wStationAddress;
            u.o3.wConfigPhysAddr = c >= 0 ? g_cfg[c].physAddr : 0;
            u.o3.wAliasAddr = b.wAliasAddress;
            u.o3.bMailboxSupport = 1;
            u.o3.dwReqState = rd16(&s->esc[0x120]) & 0x0F; u.o3.dwCurState = alState(s);
            u.o3.bErrFlagSet = (s->esc[0x130] & 0x10) != 0;
            u.o3.dwErrorCode = rd16(&s->esc[0x134]);
            for (int p = 0; p < 4; p++) {
                u.o3.wRxErrorCounter[p] = rd16(&s->esc[0x0300 + 2 * p]);
                u.o3.byFwdRxErrorCounter[p] = s->esc[0x0308 + p];
                u.o3.byLostLinkCounter[p] = s->esc[0x0310 + p];
            }
            u.o3.byEcatProcUnitErrorCounter = s->esc[0x030C]; u.o3.byPDIErrorCounter = s->esc[0x030D];
            u.o3.wMbxSupportedProtocols = s->eeprom[0x1C];
            u.o3.byFmmusSupported = s->esc[4]; u.o3.bySyncManagersSupported = s->esc[5];
            u.o3.byRamSizeKb = s->esc[6]; u.o3.byPortDescriptor = s->esc[7]; u.o3.byESCType = s->esc[0];
            u.o3.bSlaveIsPresent = 1;
            if (c >= 0) {
                u.o3.dwPdOffsIn = g_cfg[c].inOffs; u.o3.dwPdSizeIn = g_cfg[c].inSize;
                u.o3.dwPdOffsOut = g_cfg[c].outOffs; u.o3.dwPdSizeOut = g_cfg[c].outSize;
            }
            len = sizeof(OBJ3XXX);
        }
    } else if ((idx & 0xF000) == 0x8000) {
        int c = idx & 0x0FFF;
        if (!g_configured || c >= g_cfgCount) res = EC_SDO_ABORTCODE_INDEX;
        else {
            CfgSlave *cs = &g_cfg[c];
            u.o8.wSubIndex0 = 35; u.o8.wFixedStationAddr = cs->physAddr;
            copyStr(u.o8.szName, sizeof(u.o8.szName), cs->name);
            u.o8.dwVendorID = cs->vendor; u.o8.dwProductCode = cs->product;
            u.o8.dwRevision = cs->revision; u.o8.dwSerial = cs->serial;
            len = sizeof(OBJ8XXX);
        }
    } else if (idx == 0x2002) {
        u.o2002.wSubIndex0 = 13; u.o2002.dwCRC32ConfigCheckSum = g_configCrc;
        u.o2002.dwNumSlavesFound = BUS_SLAVES; u.o2002.dwNumCfgSlaves = (uint32_t)g_cfgCount;
        u.o2002.dwNumMbxSlaves = BUS_SLAVES;
        u.o2002.dwTXFrames = u.o2002.dwRXFrames = g_cyclicFrames + g_acyclicFrames;
        u.o2002.dwCyclicFrames = u.o2002.dwCyclicDatagrams = g_cyclicFrames;
        u.o2002.dwAcyclicFrames = u.o2002.dwAcyclicDatagrams = g_acyclicFrames;
        len = sizeof(OBJ2002);
    } else if (idx == 0x2020) {
        u.o2020.wSubIndex0 = 15; u.o2020.dwMasterVersion = MASTER_VERSION;
        u.o2020.dwBusCycleTimeUsec = g_cycleTimeUs; u.o2020.dwMaxBusSlave = g_maxBusSlaves;
        copyStr(u.o2020.szDriverIdent, sizeof(u.o2020.szDriverIdent), "stand-in");
        u.o2020.bPollingModeActive = 1;
        len = sizeof(OBJ2020);
    } else if (idx == 0x2200) {
        uint32_t perCycle = g_pdInSize + g_pdOutSize;
        uint32_t perSecond = g_cycleTimeUs ? (uint32_t)((uint64_t)perCycle * 1000000u / g_cycleTimeUs) : 0;
        u.o2200.wSubIndex0 = 6;
        u.o2200.dwBytesPerCycleAct = u.o2200.dwBytesPerCycleMin = u.o2200.dwBytesPerCycleMax = perCycle;
        u.o2200.dwBytesPerSecondAct = u.o2200.dwBytesPerSecondMin = u.o2200.dwBytesPerSecondMax = perSecond;
        len = sizeof(OBJ2200);
    } else if (idx == 0xF000) {
        u.of.wSubIndex0 = 4; u.of.wIndexDistance = 1; u.of.wMaxModuleCnt = (uint16_t)g_maxBusSlaves;
        u.of.dwGeneralCfg = (uint32_t)g_cfgCount; u.of.dwGeneralInfo = BUS_SLAVES;
        len = sizeof(OBJF000);
    } else res = EC_SDO_ABORTCODE_INDEX;
    UNLOCK();
    if (res == EC_NOERROR) memcpy(out, &u, len < size ? len : size);
    return res;
}

static CoeEntry *findEntry(SimSlave *s, uint16_t index, uint8_t sub)
{
    for (int e = 0; e < s->odCount; e++)
        if (s->od[e].index == index && s->od[e].sub == sub) return &s->od[e];
    return NULL;
}

static int objectExists(SimSlave *s, uint16_t index)
{
    for (int e = 0; e < s->odCount; e++)
        if (s->od[e].index == index) return 1;
    return 0;
}

static uint32_t entryBytes(const CoeEntry *e)
{
    return e->dataType == 9 ? (uint32_t)strlen((const char *)e->value) : (e->bitLen + 7u) / 8u;
}

/* the master's own objects: software version and the state word */
static uint32_t masterUpload(uint16_t idx, uint8_t *data, uint32_t len, uint32_t *outLen)
{
    char buf[16];
    uint32_t n;
    if (idx == 0x100A) {
        snprintf(buf, sizeof(buf), "V%u.%u.%u.%u", MASTER_VERSION >> 24, (MASTER_VERSION >> 16) & 0xFF,
                 (MASTER_VERSION >> 8) & 0xFF, MASTER_VERSION & 0xFF);
        n = (uint32_t)strlen(buf);
        if (n > len) return EC_INVALIDSIZE;
        memcpy(data, buf, n);
    } else if (idx == 0x2001) {
        uint32_t word = (g_masterState & 0x0F) << 4, inState = 1;
        for (int c = 0; c < g_cfgCount; c++) {
            int b = (uint16_t)(0 - g_cfg[c].autoIncAddr);
            if (b >= BUS_SLAVES || alState(&g_bus[b]) != g_masterState) inState = 0;
        }
        if (inState) word |= 1u << 8;
        if (g_scanResult == EC_NOERROR) word |= 1u << 10;
        word |= 1u << 16;                                  /* link up */
        n = 4;
        if (len < n) return EC_INVALIDSIZE;
        wr32(data, word);
    } else return EC_SDO_ABORTCODE_INDEX;
    *outLen = n;
    return EC_NOERROR;
}

EXPORT uint32_t ecCoeSdoUpload(uint32_t i, uint32_t dwSlaveId, uint16_t idx, uint8_t sub, uint8_t *data, uint32_t len, uint32_t *outLen, uint32_t t, uint32_t flags)
{
    (void)i; (void)t;
    uint32_t res = EC_NOERROR, n = 0;
    LOCK();
    g_acyclicFrames++;
    if (!g_masterInit) res = EC_INVALIDSTATE;
    else if (dwSlaveId == MASTER_SLAVE_ID) res = masterUpload(idx, data, len, &n);
    else {
        SimSlave *s = busById(dwSlaveId);
        if (!s) res = EC_NOTFOUND;
        else if (flags & 1) {                 /* complete access: subindex 0 padded to 16 bits */
            if (!objectExists(s, idx)) res = EC_SDO_ABORTCODE_INDEX;
            for (int e = 0; e < s->odCount && res == EC_NOERROR; e++) {
                CoeEntry *ce = &s->od[e];
                if (ce->index != idx || ce->sub < sub) continue;
                uint32_t b = ce->sub == 0 ? 2 : entryBytes(ce);
                if (n + b > len) { res = EC_INVALIDSIZE; break; }
                memset(data + n, 0, b);
                memcpy(data + n, ce->value, ce->sub == 0 ? 1 : b);
                n += b;
            }
        } else {
            CoeEntry *ce = findEntry(s, idx, sub);
            if (!ce) res = EC_SDO_ABORTCODE_INDEX;
            else if ((n = entryBytes(ce)) > len) res = EC_INVALIDSIZE;
            else memcpy(data, ce->value, n);
        }
    }
    UNLOCK();
    *outLen = res == EC_NOERROR ? n : 0;
    return res;
}

EXPORT uint32_t ecCoeSdoDownload(uint32_t i, uint32_t dwSlaveId, uint16_t idx, uint8_t sub, uint8_t *data, uint32_t len, uint32_t t, uint32_t flags)
{
    (void)i; (void)t;
    uint32_t res = EC_NOERROR;
    LOCK();
    g_acyclicFrames++;
    if (!g_masterInit) res = EC_INVALIDSTATE;
    else if (dwSlaveId == MASTER_SLAVE_ID) {
        /* 0x2002:0x0E clears the master's frame counters */
        if (idx == 0x2002 && sub == 0x0E) g_cyclicFrames = g_acyclicFrames = 0;
        else res = EC_SDO_ABORTCODE_INDEX;
    } else {
        SimSlave *s = busById(dwSlaveId);
        CoeEntry *ce = s ? findEntry(s, idx, sub) : NULL;
        uint8_t st = s ? alState(s) : 0;
        int writeBit = st == ST_OP ? 5 : st == ST_SAFEOP ? 4 : 3;
        if (!s) res = EC_NOTFOUND;
        else if (!ce) res = EC_SDO_ABORTCODE_INDEX;
        else if ((flags & 1) || !((ce->access >> writeBit) & 1)) res = EC_SDO_ABORTCODE_READONLY;
        else if (len != entryBytes(ce)) res = EC_SDO_ABORTCODE_DATA_SIZE;
        else memcpy(ce->value, data, len);
    }
    UNLOCK();
    return res;
}

EXPORT uint32_t ecCoeGetODList2(uint32_t i, uint32_t clnt, uint32_t tfer, uint32_t dwSlaveId, uint32_t listType, uint16_t *list, uint32_t len, uint32_t *outLen, uint32_t t)
{
    (void)i; (void)clnt; (void)tfer; (void)t;
    uint32_t res = EC_NOERROR, n = 0;
    LOCK();
    SimSlave *s = g_masterInit ? busById(dwSlaveId) : NULL;
    if (!s) res = EC_NOTFOUND;
    else if (listType > 1) res = EC_INVALIDPARM;
    else {
        for (int e = 0; e < s->odCount; e++) {
            if (e > 0 && s->od[e - 1].index == s->od[e].index) continue;
            if (listType == 1 && n < len) list[n] = s->od[e].index;
            n++;
        }
        if (listType == 0 && len > 0) list[0] = (uint16_t)n;  /* the list size */
        if (listType == 0) n = 1;
        if (n > len) n = len;
    }
    UNLOCK();
    *outLen = n;
    return res;
}

EXPORT uint32_t ecCoeGetObjectDescReq(uint32_t i, uint32_t clnt, uint32_t tfer, void *pMbxTfer, uint32_t dwSlaveId, uint16_t idx, COE_OBDESC *o, uint32_t t)
{
    (void)i; (void)clnt; (void)tfer; (void)pMbxTfer; (void)t;
    uint32_t res = EC_NOERROR;
    LOCK();
    SimSlave *s = g_masterInit ? busById(dwSlaveId) : NULL;
    if (!s) res = EC_NOTFOUND;
    else if (!objectExists(s, idx)) res = EC_SDO_ABORTCODE_INDEX;
    else {
        CoeEntry *first = NULL;
        uint8_t maxSub = 0;
        for (int e = 0; e < s->odCount; e++)
            if (s->od[e].index == idx) { if (!first) first = &s->od[e]; maxSub = s->od[e].sub; }
        memset(o, 0, sizeof(*o));
        o->wObIndex = idx;
        o->byMaxNumSubIndex = maxSub;
        o->byObjCode = maxSub == 0 && first->sub == 0 ? 7 : 9;       /* VAR or RECORD */
        o->wDataType = o->byObjCode == 7 ? first->dataType : 0x002A;
        copyStr(o->pchObName, sizeof(o->pchObName), first->sub == 0 ? first->name : "Object");
    }
    UNLOCK();
    return res;
}

EXPORT uint32_t ecCoeGetEntryDescReq(uint32_t i, uint32_t clnt, uint32_t tfer, void *pMbxTfer, uint32_t dwSlaveId, uint16_t idx, uint8_t sub, uint8_t valueInfo, COE_ENTRYDESC *o, uint32_t t)
{
    (void)i; (void)clnt; (void)tfer; (void)pMbxTfer; (void)t;
    uint32_t res = EC_NOERROR;
    LOCK();
    SimSlave *s = g_masterInit ? busById(dwSlaveId) : NULL;
    CoeEntry *ce = s ? findEntry(s, idx, sub) : NULL;
    if (!s) res = EC_NOTFOUND;
    else if (!ce) res = EC_SDO_ABORTCODE_INDEX;
    else {
        memset(o, 0, sizeof(*o));
        o->wObIndex = idx; o->byObSubIndex = sub; o->byValueInfo = valueInfo;
        o->wDataType = ce->dataType; o->wBitLen = ce->dataType == 9 ? (uint16_t)(8 * entryBytes(ce)) : ce->bitLen;
        o->byObAccess = ce->access;
        o->bRxPdoMapping = idx >= 0x7000 && idx < 0x8000;
        o->bTxPdoMapping = idx >= 0x6000 && idx < 0x7000;
        copyStr(o->szObName, sizeof(o->szObName), ce->name);
    }
    UNLOCK();
    return res;
}

/* ------------------------------------------------------------------------------------------ */
/* mailbox transfer objects and FoE                                                            */

EXPORT uint32_t ecMbxTferCreate2(uint32_t i, uint32_t clnt, uint32_t tfer, uint32_t size, void **pMbxTfer)
{
    (void)i; (void)clnt; (void)tfer;
    uint32_t res = EC_NOMEMORY;
    LOCK();
    for (int k = 0; k < MAX_TFERS; k++)
        if (!g_tfers[k].used) {
            g_tfers[k].buf = calloc(size ? size : 1, 1);
            if (!g_tfers[k].buf) break;
            g_tfers[k].used = 1; g_tfers[k].size = size; g_tfers[k].len = 0;
            *pMbxTfer = &g_tfers[k];
            res = EC_NOERROR;
            break;
        }
    UNLOCK();
    return res;
}

static MbxTfer *tferOf(void *p)
{
    MbxTfer *m = p;
    return m >= g_tfers && m < g_tfers + MAX_TFERS && m->used ? m : NULL;
}

EXPORT void ecMbxTferDelete(uint32_t i, void *p)
{
    (void)i;
    LOCK();
    MbxTfer *m = tferOf(p);
    if (m) { free(m->buf); memset(m, 0, sizeof(*m)); }
    UNLOCK();
}

/* the transfers run to their end when they are requested, so waiting finds them done */
EXPORT uint32_t ecMbxTferWait(uint32_t i, void *p) { (void)i; return tferOf(p) ? EC_NOERROR : EC_INVALIDPARM; }
EXPORT uint32_t ecMbxTferAbort(uint32_t i, void *p) { (void)i; return tferOf(p) ? EC_NOERROR : EC_INVALIDPARM; }

EXPORT uint32_t ecMbxTferCopy(uint32_t i, void *p, uint8_t *data, uint32_t len)
{
    (void)i;
    LOCK();
    MbxTfer *m = tferOf(p);
    uint32_t res = !m ? EC_INVALIDPARM : len > m->size ? EC_INVALIDSIZE : EC_NOERROR;
    if (res == EC_NOERROR) { memcpy(m->buf, data, len); m->len = len; }
    UNLOCK();
    return res;
}

EXPORT uint32_t ecMbxTferCopy2(uint32_t i, void *p, uint8_t *data, uint32_t len, uint32_t *outLen)
{
    (void)i;
    LOCK();
    MbxTfer *m = tferOf(p);
    uint32_t res = m ? EC_NOERROR : EC_INVALIDPARM;
    if (m) { uint32_t n = m->len < len ? m->len : len; memcpy(data, m->buf, n); *outLen = n; }
    UNLOCK();
    return res;
}

static FoeFile *foeFind(SimSlave *s, const char *name)
{
    for (int f = 0; f < FOE_FILES; f++)
        if (s->files[f].used && strcmp(s->files[f].name, name) == 0) return &s->files[f];
    return NULL;
}

static uint32_t foeUpload(uint32_t slaveId, const char *name, uint8_t *data, uint32_t len, uint32_t *outLen)
{
    SimSlave *s = g_masterInit ? busById(slaveId) : NULL;
    FoeFile *f = s ? foeFind(s, name) : NULL;
    if (!s) return EC_NOTFOUND;
    if (!f) return EC_FOE_ERRCODE_NOTFOUND;
    if (f->len > len) return EC_INVALIDSIZE;
    memcpy(data, f->data, f->len);
    *outLen = f->len;
    return EC_NOERROR;
}

static uint32_t foeDownload(uint32_t slaveId, const char *name, const uint8_t *data, uint32_t len)
{
    SimSlave *s = g_masterInit ? busById(slaveId) : NULL;
    if (!s) return EC_NOTFOUND;
    FoeFile *f = foeFind(s, name);
    for (int k = 0; !f && k < FOE_FILES; k++)
        if (!s->files[k].used) f = &s->files[k];
    if (!f || len > FOE_SIZE) return EC_FOE_ERRCODE_DISKFULL;
    f->used = 1;
    copyStr(f->name, sizeof(f->name), name);
    memcpy(f->data, data, len);
    f->len = len;
    return EC_NOERROR;
}

EXPORT uint32_t ecFoeFileUpload(uint32_t i, uint32_t slaveId, const char *name, uint32_t nameLen, uint8_t *data, uint32_t len, uint32_t *outLen, uint32_t pw, uint32_t t)
{
    (void)i; (void)nameLen; (void)pw; (void)t;
    LOCK();
    *outLen = 0;
    uint32_t res = foeUpload(slaveId, name, data, len, outLen);
    UNLOCK();
    return res;
}

EXPORT uint32_t ecFoeFileDownload(uint32_t i, uint32_t slaveId, const char *name, uint32_t nameLen, uint8_t *data, uint32_t len, uint32_t pw, uint32_t t)
{
    (void)i; (void)nameLen; (void)pw; (void)t;
    LOCK();
    uint32_t res = foeDownload(slaveId, name, data, len);
    UNLOCK();
    return res;
}

/* requests through a transfer object: upload fills it, download sends what was copied into it */
EXPORT uint32_t ecFoeUploadReq(uint32_t i, void *p, uint32_t slaveId, const char *name, uint32_t nameLen, uint32_t pw, uint32_t t)
{
    (void)i; (void)nameLen; (void)pw; (void)t;
    LOCK();
    MbxTfer *m = tferOf(p);
    uint32_t n = 0, res = m ? foeUpload(slaveId, name, m->buf, m->size, &n) : EC_INVALIDPARM;
    if (m) m->len = n;
    UNLOCK();
    return res;
}

EXPORT uint32_t ecFoeDownloadReq(uint32_t i, void *p, uint32_t slaveId, const char *name, uint32_t nameLen, uint32_t pw, uint32_t t)
{
    (void)i; (void)nameLen; (void)pw; (void)t;
    LOCK();
    MbxTfer *m = tferOf(p);
    uint32_t res = m ? foeDownload(slaveId, name, m->buf, m->len) : EC_INVALIDPARM;
    UNLOCK();
    return res;
}

/* ------------------------------------------------------------------------------------------ */
/* process image access                                                                        */

EXPORT uint32_t ecGetProcessData(uint32_t i, BOOL32 out, uint32_t offs, uint8_t *data, uint32_t len, uint32_t t)
{
    (void)i; (void)t;
    LOCK();
    uint32_t size = out ? g_pdOutSize : g_pdInSize;
    uint32_t res = offs + len > size ? EC_INVALIDSIZE : EC_NOERROR;
    if (res == EC_NOERROR) memcpy(data, (out ? g_pdOut : g_pdIn) + offs, len);
    UNLOCK();
    return res;
}

EXPORT uint32_t ecSetProcessDataBits(uint32_t i, BOOL32 out, uint32_t bitOffs, uint8_t *src, uint32_t bitLen, uint32_t t)
{
    (void)i; (void)t;
    LOCK();
    uint32_t size = out ? g_pdOutSize : g_pdInSize;
    uint32_t res = (bitOffs + bitLen + 7) / 8 > size ? EC_INVALIDSIZE : EC_NOERROR;
    if (res == EC_NOERROR) copyBits(out ? g_pdOut : g_pdIn, bitOffs, src, 0, bitLen);
    UNLOCK();
    return res;
}

EXPORT uint32_t ecForceProcessDataBits(uint32_t i, uint32_t clnt, BOOL32 out, uint32_t bitOffs, uint16_t bitLen, uint8_t *data, uint32_t t)
{
    (void)i; (void)clnt; (void)t;
    LOCK();
    uint32_t size = out ? g_pdOutSize : g_pdInSize, res = EC_NOERROR;
    if ((bitOffs + bitLen + 7) / 8 > size || bitLen > 8 * sizeof(g_forced[0].data)) res = EC_INVALIDSIZE;
    else {
        int f = 0;
        while (f < g_forcedCount && !(g_forced[f].input == !out && g_forced[f].bitOffs == bitOffs)) f++;
        if (f == MAX_FORCED) res = EC_NOMEMORY;
        else {
            if (f == g_forcedCount) g_forcedCount++;
            g_forced[f].input = !out; g_forced[f].bitOffs = bitOffs; g_forced[f].bitLen = bitLen;
            memcpy(g_forced[f].data, data, (bitLen + 7u) / 8u);
            applyForced(!out);
        }
    }
    UNLOCK();
    return res;
}

EXPORT uint32_t ecReleaseProcessDataBits(uint32_t i, uint32_t clnt, BOOL32 out, uint32_t bitOffs, uint16_t bitLen, uint32_t t)
{
    (void)i; (void)clnt; (void)bitLen; (void)t;
    uint32_t res = EC_NOTFOUND;
    LOCK();
    for (int f = 0; f < g_forcedCount; f++)
        if (g_forced[f].input == !out && g_forced[f].bitOffs == bitOffs) {
            g_forced[f] = g_forced[--g_forcedCount];
            res = EC_NOERROR;
            break;
        }
    UNLOCK();
    return res;
}
