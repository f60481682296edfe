/*
 * Settings source for a symbol table that also exposes its change info.
 */
using Pelnolia.VPSystem.VPManagement.SettingsManagement;

namespace Pelnolia.S7System.Interfaces
{
    public interface IS7SymbolTableChangeInfo : IVPSettingSource
    {
        IVPItemChangeInfo ChangeInfo { get; }
    }
}
