/*
 * Collects the string keys under which slave and module properties are stored and read. They cover
 * names, S7 input and output start and end addresses, the diagnostic address, the virtual logic
 * address type, process image ids and device EA addresses.
 */
namespace Pelnolia.Fieldbus.VPEtherCAT.Model
{
    public class VPEcCustomProperties
    {
        /// <summary>
        /// Begins with the same text as PERSITENCE_PREFIX. Unlike the other keys it is a static
        /// readonly field, not a const.
        /// </summary>
        public static readonly string SLAVE_GUID = "PERSISTENCE@PelnoliaSlaveGuid";

        #region Property Keys

        public const string SLAVE_NAME = "SlaveName";
        public const string MODULE_NAME = "ModuleName";
        public const string S7_START_ADRESS_INPUT = "S7StartAdressInput";
        public const string S7_START_ADRESS_OUTPUT = "S7StartAdressOutput";
        public const string S7_END_ADRESS_INPUT = "S7EndAdressInput";
        public const string S7_END_ADRESS_OUTPUT = "S7EndAdressOutput";
        public const string S7_DIAGNOSTIC_ADRESS = "S7DiagnosticAdress";
        public const string S7_VIRTUAL_LOGIC_ADDRESS_TYPE = "S7VirtualLogicAddressType";

        public const string PROCESS_IMAGE_ID = "ProcessImageId";
        public const string PROCESS_IMAGE_ID_INPUT = "ProcessImageIdInput";
        public const string PROCESS_IMAGE_ID_OUTPUT = "ProcessImageIdOutput";

        public const string DEVICE_EA_ADDRESS = "DeviceEaAddress";
        public const string DEVICE_EA_ADDRESS_COMMENT = "DeviceEaAddressComment";

        public const string PERSITENCE_PREFIX = "PERSISTENCE@";

        #endregion Property Keys
    }
}
