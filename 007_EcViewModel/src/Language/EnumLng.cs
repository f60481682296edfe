namespace EcViewModel
{
    /// <summary>
    /// Text ids of the IO-Link configuration (this build's own numbers).
    /// </summary>
    public static class EnumLng
    {
        public static class LNG
        {
            public const int _IODD_CONFIG_FILE = 95501;
            public const int _IODD_FILE_FILTER = 95502;
            public const int _WRONG_IODD_FILE = 95503;
        }
    }
}
