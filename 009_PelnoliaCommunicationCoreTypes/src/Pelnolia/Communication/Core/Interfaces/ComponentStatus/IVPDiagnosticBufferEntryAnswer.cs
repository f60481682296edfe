namespace Pelnolia.Communication.Core.Interfaces.ComponentStatus
{
    /// <summary>
    /// An entry of the diagnostic buffer of the CPU.
    /// </summary>
    public interface IVPDiagnosticBufferEntryAnswer
    {
    }
}
