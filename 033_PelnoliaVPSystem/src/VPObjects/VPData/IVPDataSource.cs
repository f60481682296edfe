/*
 * Declares a lookup that returns an item data object by numeric id.
 */
using System;

namespace Pelnolia.VPSystem.VPObjects.VPData
{
    public interface IVPDataSource
    {
        VPItemDataObject GetDataObject(UInt32 id);
    }
}
