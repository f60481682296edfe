namespace Pelnolia.Communication.Core.Interfaces.ComponentStatus
{
    /// <summary>
    /// An entry of the block stack (BSTACK) of the CPU.
    /// </summary>
    public interface IVPBStackEntryAnswer
    {
    }
}
