namespace EcViewModel
{
    /// <summary>
    /// Text ids of the slave diagnosis messages (this build's own numbers).
    /// </summary>
    public static class ResourceString
    {
        public const int STRING_Update = 95401;
        public const int STRING_escregWriteFailed = 95402;
        public const int STRING_clearSlErrCntrFailed = 95403;
    }
}
