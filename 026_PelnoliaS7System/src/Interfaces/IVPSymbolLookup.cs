using System;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// This interface defines the functionality to find a symbol using the definitions from <see cref="IVPS7Project.GetProjectSymbolTables()" />
    /// </summary>
    internal interface IVPSymbolLookup
    {
        /// <summary>
        /// A null scope means the lookup is not limited to one scope.
        /// </summary>
        bool Exists(string symbolName, Guid? scope = null);

        /// <summary>
        /// Returns the symbol found for the name in the given scope, if any.
        /// </summary>
        IVPSymbolInfo GetSymbolByName(string symbolName, Guid? scope = null);
    }
}
