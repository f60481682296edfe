using System.Collections.Generic;
using Pelnolia.S7System.Enumeration;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPFolders;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// Interface which defines a class whichs supports adding or removing of a codeunit
    /// </summary>
    public interface IVPCodeUnits :
        IVPElementContainer,
        IVPFolderOwner
    {
        /// <summary>
        /// Gets all codeunits (not folders)
        /// </summary> 
        IEnumerable<IVPCodeUnit> CodeUnits { get; }

        /// <summary>
        /// Gets all folders
        /// </summary>
        IEnumerable<IVPCodeUnits>Folders { get; }

        /// <summary>
        /// Determines whether a given name is not in use by another codeunit
        /// </summary>
        /// <param name="newName">The name.</param>
        bool TestName(string newName, System.Func<IVPCodeUnit, bool> excludeSelectorFunc = null);

        /// <summary>
        /// Determines whether a blocknumber of a given type is not in use by another codeunit
        /// </summary>
        /// <param name="type">The block type.</param>
        /// <param name="number">New number.</param>
        bool TestNumber(EVPBlockTypes type, ushort number);

        /// <summary>
        /// Adds a item to the elements
        /// </summary>
        /// <param name="data">The itemdata.</param>
        VPElement AddItem(IVPItemDataObject data);
    }
}
