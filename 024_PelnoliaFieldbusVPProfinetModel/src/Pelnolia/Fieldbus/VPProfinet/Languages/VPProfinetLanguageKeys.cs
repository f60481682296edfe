namespace Pelnolia.Fieldbus.VPProfinet.Languages
{
    /// <summary>
    /// Text ids of the PROFINET model (range 624000xx) that are named rather than written as numbers.
    /// </summary>
    internal static class VPProfinetLanguageKeys
    {
        public const int FREE_ADDRESS_ERROR_IDEVICE = 62400003;
        public const int TRANSFER_REGION = 62400004;
        public const int RELOAD_MODULE_ERROR = 62400006;
        public const int CLEAR_FROM_CYCLE_ERROR = 62400007;
    }
}
