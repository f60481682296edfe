/*
 * Describes a container of variable tables that can hold nested containers of the same type
 * through Folders, forming a tree, and that adds new elements built from item data.
 */
using System.Collections.Generic;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPFolders;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPOnlineManagement;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// Interface for a collection of IVPS7VariableOwner (tables).
    /// </summary>
    public interface IVPVarTableContainer : IVPElementContainer
    {
        VPElement AddItem(IVPItemDataObject data);

        /// <summary>
        /// The children have the same interface type, so a walk over all tables must recurse into
        /// each folder.
        /// </summary>
        IEnumerable<IVPVarTableContainer> Folders { get; }
    }
}
