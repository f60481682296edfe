namespace Pelnolia.Communication.Core.Interfaces
{
    /// <summary>
    /// Parameter names of the password telegram; the member names are the keys.
    /// </summary>
    public enum VPInteractionIPCCommEnum
    {
        Password
    }
}
