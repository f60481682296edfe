using System.Collections.Specialized;

namespace Pelnolia.Fieldbus.VPGsdParser.Model.GsdFile
{
    /// <summary>
    /// a class thats encapsulation the magic strings of the GSD file format, in a case of change ;)
    /// </summary>
    public class VPGsdConstants
    {
        /// <summary>
        /// static instance
        /// </summary>
        public static VPGsdConstants Instance = new VPGsdConstants();

        #region constant keys

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_MODULE_STR = "module";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_END_MODULE_STR = "endmodule";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_VENDOR_NAME_STR = "vendor_name";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_MODEL_NAME_STR = "model_name";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_DP_GERAETE_TYP = "station_type";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_MODULAR = "modular_station";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_MAX_MODULE = "max_module";

        /// <summary>
        /// keyword for devices to specify the user parameter 
        /// data length inside of parametrizing telegram
        /// </summary>
        public const string KEY_WORD_USER_PRM_DATA_LEN = "user_prm_data_len";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_MAX_USER_PRM_DATA_LEN = "max_user_prm_data_len";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_USER_PRM_DATA = "user_prm_data";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_EXT_USER_PRM_DATA_CONST =
            "ext_user_prm_data_const";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_EXT_MODULE_PRM_DATA_LEN =
            "ext_module_prm_data_len";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_EXT_USER_PRM_DATA_REF =
            "ext_user_prm_data_ref";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_UNIT_DIAG_TYPE = "unitdiagtype";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_UNIT_DIAG_TYPE_END = "endunitdiagtype";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_X_UNIT_DIAG_AREA = "x_unit_diag_area";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_X_UNIT_DIAG_AREA_END =
            "x_unit_diag_area_end";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_X_UNIT_DIAG_BIT = "x_unit_diag_bit";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_EXT_USER_PRM_DATA = "extuserprmdata";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_EXT_USER_PRM_DATA_END =
            "endextuserprmdata";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_BIT_ANGABE = "bit";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_BIT_AREA = "bitarea";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_UNSIGNED_8 = "unsigned8";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_SIGNED_8 = "signed8";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_UNSIGNED_16 = "unsigned16";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_SIGNED_16 = "signed16";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_UNSIGNED_32 = "unsigned32";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_SIGNED_32 = "signed32";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_PRM_TEXT_REF = "prm_text_ref";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_VISIBLE = "visible";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_PRM_TEXT = "prmtext";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_END_PRM_TEXT = "endprmtext";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_PRM_TEXT_TEXT_ANGABE = "text";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_PROFIBUS_DP = "#Profibus_DP";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_ORDER_NUMBER_STR = "ordernumber";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_FIX_PRESET_MODULES_STR = "fixpresetmodules";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_PRESET_STR = "preset";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_DPV1_SLAVE_STR = "dpv1_slave";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_MODUL_OFFSET_STR = "modul_offset";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_MIN_SLAVE_INTERVALL_STR = "min_slave_intervall";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_FAIL_SAFE_STR = "fail_safe";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_MAX_DIAG_DATA_LEN_STR =
            "max_diag_data_len";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_FREEZE_MODE_SUPP_STR = "freeze_mode_supp";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_SYNC_MODE_SUPP_STR = "sync_mode_supp";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_IDENT_NUMMER_STR = "ident_number";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_MAX_TSDR_9_6 = "maxtsdr_9.6";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_MAX_TSDR_19_2 = "maxtsdr_19.2";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_MAX_TSDR_45_45 = "maxtsdr_45.45";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_MAX_TSDR_93_75 = "maxtsdr_93.75";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_MAX_TSDR_187_5 = "maxtsdr_187.5";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_MAX_TSDR_500 = "maxtsdr_500";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_MAX_TSDR_1_5M = "maxtsdr_1.5m";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_MAX_TSDR_3M = "maxtsdr_3m";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_MAX_TSDR_6M = "maxtsdr_6m";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_MAX_TSDR_12M = "maxtsdr_12m";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_BMP_FILE_STR = "bitmap_device";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_9_6_SUPP = "9.6_supp";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_19_2_SUPP = "19.2_supp";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_45_45_SUPP = "45.45_supp";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_93_75_SUPP = "93.75_supp";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_187_5_SUPP = "187.5_supp";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_500_SUPP = "500_supp";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_1_5M_SUPP = "1.5m_supp";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_3M_SUPP = "3m_supp";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_6M_SUPP = "6m_supp";

        /// <summary>
        /// class level constant
        /// </summary>
        public const string KEY_WORD_12M_SUPP = "12m_supp";

        /// <summary>
        /// keyword for max input length parameter
        /// in the gsd file. specifies the max
        /// inout bytes of a slave
        /// </summary>
        public const string KEY_WORD_MAX_INPUT_LEN = "max_input_len";

        /// <summary>
        /// keyword for max output length parameter
        /// in the gsd file. specifies the max
        /// outputs bytes of a slave
        /// </summary>
        public const string KEY_WORD_MAX_OUTPUT_LEN = "max_output_len";

        /// <summary>
        /// keyword for max data lenggth parameter
        /// in the gsd file. specifies the
        /// max possible data array of a external
        /// parameter. helps to detect ,,hung up''
        /// in communication
        /// </summary>
        public const string KEY_WORD_MAX_DATA_LEN = "max_data_len";

        /// <summary>
        /// keyword for the slave family
        /// </summary>
        public const string KEY_WORD_SLAVE_FAMILY = "slave_family";

        /// <summary>
        /// keyword for the vendor name
        /// </summary>
        public const string KEY_WORD_VENDOR_NAME = "vendor_name";

        /// <summary>
        /// keyword for alarm type mode that supports
        /// in the slave
        /// </summary>
        public const string KEY_WORD_ALARM_TYPE_MODE_SUPP =
            "alarm_type_mode_supp";

        /// <summary>
        /// keyword for the supported diagnostic alarm
        /// flag in the alarm type mode supported
        /// parameter area.
        /// </summary>
        public const string KEY_WORD_DIAG_ALARM_SUPP = "diagnostic_alarm_supp";

        /// <summary>
        /// keyword for the supported process alarm
        /// flag in the alarm type mode supported
        /// parameter area. process alarms are
        /// assumptions that are signaled when an
        /// errors has been gone.
        /// </summary>
        public const string KEY_WORD_PROCESS_ALARM_SUPP =
            "process_alarm_supp";

        /// <summary>
        /// keyword for the supported pull plug
        /// alarm flag in alarm type mode
        /// supported parameter area.
        /// </summary>
        public const string KEY_WORD_PULL_PLUG_ALARM_SUPP =
            "pull_plug_alarm_supp";

        /// <summary>
        /// keyword for the supported manufacturer
        /// specific alarm flag in the alarm type mode supported parameter area.
        /// </summary>
        public const string KEY_WORD_MANUFACTURER_SPECIFIC_ALARM_SUPP =
            "manufacturer_specific_alarm_supp";

        /// <summary>
        /// keyword for the supported wath dog
        /// base 1 ms flag in the profibus dp v1
        /// specific parameter area.
        /// </summary>
        public const string KEY_WORD_WD_BASE_1MS_SUPP = "wd_base_1ms_supp";

        /// <summary>
        /// keyword for the supported check config mode flag
        /// in a profibus dp v1 specific area
        /// </summary>
        public const string KEY_WORD_CHECK_CONFIG_MODE = "check_cfg_mode";

        /// <summary>
        /// keyword for the supported status alarm flag in the
        /// alarm type mode parameter area.
        /// </summary>
        public const string KEY_WORD_STATUS_ALARM_SUPP = "status_alarm_supp";

        /// <summary>
        /// keyword for the supported update alarm flag in the
        /// alarm type mode parameter area.
        /// </summary>
        public const string KEY_WORD_UPDATE_ALARM_SUPP = "update_alarm_supp";

        /// <summary>
        /// keyword for gsd revision parameter
        /// </summary>
        public const string KEY_WORD_GSD_REVISION = "gsd_revision";

        /// <summary>
        /// keyword for publisher support flag
        /// </summary>
        public const string KEY_WORD_PUBLISHER_SUPP = "publisher_supp";

        /// <summary>
        /// keyword for diag update delay flag
        /// </summary>
        public const string KEY_WORD_DIAG_UPDATE_DELAY = "diag_update_delay";

        /// <summary>
        /// keyword for c1 response timeout parameter
        /// </summary>
        public const string KEY_WORD_C1_RESPONSE_TIMEOUT = "c1_response_timeout";

        /// <summary>
        /// keyword for c2 response timeout parameter
        /// </summary>
        public const string KEY_WORD_C2_RESPONSE_TIMEOUT = "c2_response_timeout";

        /// <summary>
        /// keyword for c1 read write support parameter that runs within profibus dpv1
        /// </summary>
        public const string KEY_WORD_C1_READ_WRITE_SUPP = "c1_read_write_supp";

        /// <summary>
        /// keyword for c2 read write support parameter that runs within profibus dpv1
        /// </summary>
        public const string KEY_WORD_C2_READ_WRITE_SUPP = "c2_read_write_supp";

        /// <summary>
        /// keyword for info text parameter that
        /// has to be imported for show stuff
        /// to user in HMI
        /// </summary>
        public const string KEY_WORD_INFO_TEXT = "info_text";

        /// <summary>
        /// keyword for channel diagnose parameter
        /// </summary>
        public const string KEY_WORD_CHANNEL_DIAG = "channel_diag";

        /// <summary>
        /// keyword for the slotdefinition section
        /// that encapsulates special slot related
        /// definitions
        /// </summary>
        public const string KEY_WORD_SLOT_DEFINITION = "slotdefinition";

        /// <summary>
        /// keyword for the end tag of the slotdfefinition
        /// section
        /// </summary>
        public const string KEY_WORD_SLOT_DEFINITION_END = "endslotdefinition";


        #endregion constant keys

        /// <summary>
        /// gsd dezentral index
        /// </summary>
        public static int GSD_DEZENTRAL_FAMILY = 3072;

        /// <summary>
        /// gsd dezentral et 200 m index
        /// </summary>
        public static int GSD_DEZENTRAL_FAMILY_ET200M = 3073;

        /// <summary>
        /// gsd dezentral et 200 l index
        /// </summary>
        public static int GSD_DEZENTRAL_FAMILY_ET200L = 3074;

        /// <summary>
        /// gsd dezentral et 200 x index
        /// </summary>
        public static int GSD_DEZENTRAL_FAMILY_ET200X = 3075;

        /// <summary>
        /// gsd dezentral cpu index
        /// </summary>
        public static int GSD_DEZENTRAL_FAMILY_SIEMENS_CPU = 3076;

        /// <summary>
        /// gsd dezentral et 200 m integrated index
        /// </summary>
        public static int GSD_DEZENTRAL_FAMILY_INTEGR_ET200M = 3329;

        /// <summary>
        /// gsd dezentral et 200 l integrated index
        /// </summary>
        public static int GSD_DEZENTRAL_FAMILY_INTEGR_ET200L = 3330;

        /// <summary>
        /// gsd dezentral et 200 x integrated index
        /// </summary>
        public static int GSD_DEZENTRAL_FAMILY_INTEGR_ET200X = 3331;

        /// <summary>
        /// profinet dezentral io device family index
        /// </summary>
        public static int PROFINET_DEZENTRAL_FAMILY_IODEVICE = 3585;

        /// <summary>
        /// profinet dezentral module family index
        /// </summary>
        public static int PROFINET_DEZENTRAL_FAMILY_MODULE = 3586;

        /// <summary>
        /// gsd dezentral index
        /// </summary>
        public static int GSD_DEZENTRAL_INTEGR_STATION = 100;

        /// <summary>
        /// gsd dezentral index
        /// </summary>
        public static int GSD_DEZENTRAL_INTEGR_MODUL = 101;

        /// <summary>
        /// gsd dezentral index
        /// </summary>
        public static int GSD_DEZENTRAL_INTEGR_VIRTUELL = 102;

        /// <summary>
        /// gsd dezentral index
        /// </summary>
        public static int GSD_DEZENTRAL_INTEGR_SLOT_2 = 103;

        #region constant bit positions

        /// <summary>
        /// dfinition of the check config mode bit position in
        /// dpv1 diag bit area
        /// </summary>
        public static int DPV1_CHECK_CONFIG_BIT_POS = 0;

        /// <summary>
        ///  dfinition of the update alarm bit position in
        ///  dpv1 diag bit area
        /// </summary>
        public static int DPV1_UPDATE_ALARM_BIT_POS = 2;

        /// <summary>
        /// dfinition of the status alarm bit position in
        /// dpv1 diag bit area
        /// </summary>
        public static int DPV1_STATUS_ALARM_BIT_POS = 3;

        /// <summary>
        /// dfinition of the diagnostic alarm bit position in
        /// dpv1 diag bit area
        /// </summary>
        public static int DPV1_DIAGNOSTIC_ALARM_BIT_POS = 5;

        /// <summary>
        /// dfinition of the process alarm bit position in
        /// dpv1 diag bit area
        /// </summary>
        public static int DPV1_PROCESS_ALARM_BIT_POS = 6;

        /// <summary>
        /// dfinition of the plug pull alarm bit position in
        /// dpv1 diag bit area
        /// </summary>
        public static int DPV1_PLUG_PULL_ALARM_BIT_POS = 7;

        /// <summary>
        /// dfinition of the fail safe bit position in
        /// dpv1 diag bit area
        /// </summary>
        public static int DPV1_FAIL_SAFE_BIT_POS = 6;

        /// <summary>
        /// dfinition of the watch dog basis 1ms bit position in
        /// dpv1 diag bit area
        /// </summary>
        public static int DPV1_WATCH_DOG_BASIS_1MS_BIT_POS = 2;

        /// <summary>
        /// dfinition of the dpv1 enable bit position in
        /// dpv1 diag bit area
        /// </summary>
        public static int DPV1_DPV1_ENABLE_BIT_POS = 7;

        /// <summary>
        /// dfinition of the dpv1 publisher supp bit position in
        /// dpv1 diag bit area
        /// </summary>
        public static int DPV1_PUBLISHER_SUPP_BIT_POS = 5;

        #endregion constant bit positions

        #region baudrate bit numbers

        /// <summary>
        /// constant definition of bit for baudrate
        /// supporting 9.6
        /// </summary>
        public static byte DP_BAUDRATE_BITSTELLE_WORD_9_6 = 0;

        /// <summary>
        /// constant definition of bit for baudrate
        /// supporting 19.2
        /// </summary>
        public static byte DP_BAUDRATE_BITSTELLE_WORD_19_2 = 1;

        /// <summary>
        /// constant definition of bit for baudrate
        /// supporting 45.45
        /// </summary>
        public static byte DP_BAUDRATE_BITSTELLE_WORD_45_45 = 2;

        /// <summary>
        /// constant definition of bit for baudrate
        /// supporting 93.75
        /// </summary>
        public static byte DP_BAUDRATE_BITSTELLE_WORD_93_75 = 3;

        /// <summary>
        /// constant definition of bit for baudrate
        /// supporting 187.5
        /// </summary>
        public static byte DP_BAUDRATE_BITSTELLE_WORD_187_5 = 4;

        /// <summary>
        /// constant definition of bit for baudrate
        /// supporting 500
        /// </summary>
        public static byte DP_BAUDRATE_BITSTELLE_WORD_500 = 5;

        /// <summary>
        /// constant definition of bit for baudrate
        /// supporting 1.5M
        /// </summary>
        public static byte DP_BAUDRATE_BITSTELLE_WORD_1_5M = 6;

        /// <summary>
        /// constant definition of bit for baudrate
        /// supporting 3M
        /// </summary>
        public static byte DP_BAUDRATE_BITSTELLE_WORD_3M = 7;

        /// <summary>
        /// constant definition of bit for baudrate
        /// supporting 6M
        /// </summary>
        public static byte DP_BAUDRATE_BITSTELLE_WORD_6M = 8;

        /// <summary>
        /// constant definition of bit for baudrate
        /// supporting 12M
        /// </summary>
        public static byte DP_BAUDRATE_BITSTELLE_WORD_12M = 9;

        #endregion baudrate bit numbers

        /// <summary>
        /// Keys listed here are never stored as simple entries, even when their line has the
        /// key=value form. IsSimpleEntry lowercases a key and strips its spaces before asking this
        /// collection, so a match only happens for entries in that form. An entry with an array
        /// suffix, such as "prm_text_ref(3)", is also caught, because the part before '(' is
        /// checked again.
        /// </summary>
        public StringCollection NotSimpleKeys
        {
            get
            {
                // The collection is built once, on first read, and the same instance is handed out
                // afterwards. Anything added to it later by a caller changes the checks of every
                // parser that shares VPGsdConstants.Instance.
                if (_notSimpleKeys == null)
                {
                    _notSimpleKeys =
                        new System.Collections.Specialized.StringCollection();
                    // The field is already assigned at this point, so reading the property here
                    // returns the new collection and does not recurse.
                    NotSimpleKeys.Add(KEY_WORD_PRM_TEXT);
                    NotSimpleKeys.Add(KEY_WORD_PRM_TEXT_REF);
                    NotSimpleKeys.Add(KEY_WORD_PRM_TEXT_TEXT_ANGABE);
                    // This key holds an uppercase letter and a leading '#'. It never matches a key
                    // from IsSimpleEntry, because such keys are lowercased and lines starting with
                    // '#' are rejected before the lookup.
                    NotSimpleKeys.Add(KEY_WORD_PROFIBUS_DP);
                    NotSimpleKeys.Add(VPGsdConstants.KEY_WORD_PRESET_STR);
                    // "module" must stay in this list. Otherwise a module header line that
                    // IsStructureEntry does not accept, for example one with tabs around the key,
                    // would be stored as a simple value instead.
                    NotSimpleKeys.Add(VPGsdConstants.KEY_WORD_MODULE_STR);
                    NotSimpleKeys.Add(VPGsdConstants.KEY_WORD_UNIT_DIAG_TYPE);
                    NotSimpleKeys.Add(VPGsdConstants.KEY_WORD_X_UNIT_DIAG_AREA);
                }
                return _notSimpleKeys;
            }
        }

        /// <summary>
        /// This field stays null until the property getter is read for the first time.
        /// </summary>
        private System.Collections.Specialized.StringCollection
            _notSimpleKeys;

        /// <summary>
        /// Maps the opening keyword of a block to its closing keyword. The comparison ignores case,
        /// because the tag is lowercased first. An unknown tag yields an empty string, not null, so
        /// callers must test for empty to detect "no block". A null tag throws on ToLower.
        /// </summary>
        public string GetEndTagOfKey(string startTag)
        {
            switch (startTag.ToLower())
            {
                // Each case label must equal a lowercase constant, since the switch value is
                // lowercased. A constant containing an uppercase letter would never match.
                case VPGsdConstants.KEY_WORD_PRM_TEXT:
                    return VPGsdConstants.KEY_WORD_END_PRM_TEXT;

                case VPGsdConstants.KEY_WORD_EXT_USER_PRM_DATA:
                    return VPGsdConstants.KEY_WORD_EXT_USER_PRM_DATA_END;

                case VPGsdConstants.KEY_WORD_MODULE_STR:
                    return VPGsdConstants.KEY_WORD_END_MODULE_STR;

                case VPGsdConstants.KEY_WORD_UNIT_DIAG_TYPE:
                    return VPGsdConstants.KEY_WORD_UNIT_DIAG_TYPE_END;

                case VPGsdConstants.KEY_WORD_X_UNIT_DIAG_AREA:
                    return VPGsdConstants.KEY_WORD_X_UNIT_DIAG_AREA_END;

                // Slot definitions have an end tag here, although IsStructureEntry recognises the
                // slotdefinition header only as a bare line with no '='.
                case VPGsdConstants.KEY_WORD_SLOT_DEFINITION:
                    return VPGsdConstants.KEY_WORD_SLOT_DEFINITION_END;
            }
            // This is also the result for keywords that open no block, such as simple key=value
            // names.
            return string.Empty;
        }
    }
}
