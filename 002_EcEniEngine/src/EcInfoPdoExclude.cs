namespace EcEniEngine
{
    /// <summary>
    /// Index of a PDO that cannot be assigned together with the owning PDO.
    /// </summary>
    public class EcInfoPdoExclude
    {
        public uint Index { get; set; }
    }
}
