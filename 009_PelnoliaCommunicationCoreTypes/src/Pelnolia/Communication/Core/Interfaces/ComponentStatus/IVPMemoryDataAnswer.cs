namespace Pelnolia.Communication.Core.Interfaces.ComponentStatus
{
    /// <summary>
    /// The memory usage the CPU reports.
    /// </summary>
    public interface IVPMemoryDataAnswer
    {
    }
}
