namespace EcViewModel
{
    /// <summary>
    /// Text ids of the object dictionary views (this build's own numbers).
    /// </summary>
    public static class ELangPart
    {
        public const int COMMON_TRUE = 95101;
        public const int COMMON_FALSE = 95102;
        public const int DATA_TREE_COEOD_LOAD = 95103;
        public const int DATA_TREE_COEOD_LOAD_FILTERED = 95104;
        public const int DATA_TREE_COEOD_LOAD_SUBINDICES = 95105;
        public const int DATA_TREE_COEOD_EXPORT = 95106;
        public const int DATA_TREE_COEOD_EXPORT_FILTER = 95107;
        public const int DATA_TREE_COEOD_EXPORT_IN_PROGRESS = 95108;
    }
}
