using System.Threading.Tasks;
using Pelnolia.S7System.S7Variable;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// IVPS7VariableEnumeratorOwner
    /// </summary>
    public interface IVPS7VariableEnumeratorOwner
    {
        /// <summary>
        /// Enumerator that mirrors the table content.
        /// </summary>
        VPS7VariableEnumerator<IVPS7VariableEnumeratorSource> VariableEnumerator { get; }
        /// <summary>
        /// Set when a sync has been requested.
        /// </summary>
        bool IsSyncronizeMarked { get; }
        /// <summary>
        /// True while a sync is running.
        /// </summary>
        bool IsSyncronizing { get; }

        /// <summary>
        /// Synchronizes the content of the enumerator with the table.
        /// </summary>
        /// <param name="suspendNotification">Suspend update to gui for this run.</param>
        /// <returns></returns>
        Task SyncronizeAndCalculateInterface(bool suspendNotification);
    }
}
