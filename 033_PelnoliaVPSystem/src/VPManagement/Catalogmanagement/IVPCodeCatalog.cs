/*
 * Describes a catalog of S7 code blocks. It lists items by block type, IEC items for a block type,
 * and library items for a library id, and returns a system block data object for a block type and
 * instance number.
 */
namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement
{
    using System;
    using System.Collections.Generic;
    using Pelnolia.VPSystem.VPObjects.VPData;
    using Pelnolia.VPSystem.VPTypes.Enumeration;

    public interface IVPCodeCatalog : IVPCatalog
    {
        IEnumerable<IVPCatalogItem> GetS7BlockTypeItems(EVPBlockTypes blockType);

        IVPItemDataObject GetS7SystemBlockInstance(EVPBlockTypes blockType, int blockinstance);

        IEnumerable<IVPCatalogItem> GetS7BlockIecItems(EVPBlockTypes blockType);

        IEnumerable<IVPCatalogItemLibrary> GetS7BlockLibraryItems(Guid libraryId);
    }
}
