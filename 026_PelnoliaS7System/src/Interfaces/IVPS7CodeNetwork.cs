/*
 * Describes one code network as a settings source: its naming, syntax and codepage, its owning
 * code object, its display and error state, and an asynchronous check of whether usage data is
 * current.
 */
using Pelnolia.S7System.Contracts.Enumeration;
using Pelnolia.S7System.Enumeration;
using Pelnolia.VPSystem.VPManagement.SettingsManagement;

using System.Threading.Tasks;

namespace Pelnolia.S7System.Interfaces
{
    public interface IVPS7CodeNetwork : IVPSettingSource
    {
        string Name { get; set; }

        string Title { get; set; }

        string Comment { get; set; }

        ushort Number { get; set; }

        EVPS7SystemSyntaxTypes CodeSyntax { get; set; }

        uint SyntaxCodepage { get; set; }

        /// <summary>
        /// Read-only back-reference to the owning code object, whose Network property points the
        /// other way.
        /// </summary>
        IVPS7Code Code { get; }

        bool IsExpanded { get; set; }

        bool IsActive { get; set; }

        bool HasChanges { get; }

        bool HasError { get; set; }

        EVPErrorFlags ErrorFlags { get; set; }

        bool CheckConsistency { get; }

        bool IsCollectingUsages { get; set; }

        Task<bool> AreUsagesUpToDate();
    }
}
