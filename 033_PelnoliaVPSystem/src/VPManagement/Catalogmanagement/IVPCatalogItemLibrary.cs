/*
 * Describes a library block item by symbol name, number and type, with read-only flags for
 * know-how protection, V block and tree visibility.
 */
namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement
{
    using Pelnolia.VPSystem.VPTypes.Enumeration;

    public interface IVPCatalogItemLibrary : IVPCatalogItem
    {
        string SymbolName { get;  }
        int BlockNumber { get;  }
        EVPBlockTypes BlockType { get;  }

        bool IsKnowHowProtect { get;  }
        bool IsVBlock { get;  }

        bool CatalogTreeVisible { get; }
    }
}
