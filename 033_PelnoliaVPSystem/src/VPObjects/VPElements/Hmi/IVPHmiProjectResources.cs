/*
 * Holds a project's HMI resources and looks one up by id. It adds a resource either from a file
 * path, optionally hidden from the project tree, or from a library item with its library, and both
 * calls return an IVPItem.
 */
using System.Collections.Generic;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPObjects.VPData;

namespace Pelnolia.VPSystem.VPObjects.VPElements.Hmi
{
    public interface IVPHmiProjectResources : IVPExchangeable
    {
        IEnumerable<IVPHmiResource> HmiResources { get; }
        IVPHmiResource GetResourceFromId(string id);
        IVPItem AddResource(string path, bool hideFromProjectTree = false);
        IVPItem AddLibraryResource(IVPHmiLibraryItem item, IVPHmiLibrary library);
    }
}
