/*
 * Declares how child items are added to a code unit, either from item data or from another code
 * unit, each with a matching TestAddItem check, plus lookups of commands by name and code units by
 * block type.
 */
using Pelnolia.S7System.Types;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.S7System.S7Code.Graphical;

namespace Pelnolia.S7System.Interfaces
{
    public interface IVPCodeUnitSubItemExtension
    {
        IVPCommand GetCommandByName(string name);

		VPElement AddItem(IVPItemDataObject data);
        bool AddItem(IVPCodeUnit codeUnit);
		bool TestAddItem(IVPItemDataObject data);
        bool TestAddItem(IVPCodeUnit codeUnit);
        IVPCodeUnit GetCodeUnitByTokenInfo(S7Block.VPS7BlockType tokenInfo);
    }
}
