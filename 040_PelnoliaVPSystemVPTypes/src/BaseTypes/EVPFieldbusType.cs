namespace Pelnolia.VPSystem.VPTypes.BaseTypes
{
    /// <summary>
    /// The fieldbus a master or a CP element runs.
    /// </summary>
    public enum EVPFieldbusType
    {
        Ethernet,
        ftPNETIO,
        EThercat
    }
}
