namespace EcViewModel
{
    /// <summary>
    /// Text ids of the message window (this build's own numbers, as in LangId).
    /// </summary>
    public static class LangResourceIds
    {
        public const int MsgLogLevel = 95030;
        public const int MsgTimestamp = 95031;
        public const int MsgMessage = 95032;
    }
}
