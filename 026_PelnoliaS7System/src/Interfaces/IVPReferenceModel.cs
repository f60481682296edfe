/*
 * Declares an exchangeable model with a settable initializing flag and three read-only change
 * flags.
 */
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.S7System.Interfaces
{
    public interface IVPReferenceModel : IVPExchangeable
    {
        bool IsInitializing { get; set; }

        bool IsAnyChanged { get; }

        bool IsChanged { get; }

        bool ListHasChanged { get; }
    }
}
