using System.Text;
using Pelnolia.S7System.Enumeration;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// This interface defines the functionality of a symbol manager which is identified by the Project GUID.
    /// </summary>
    public interface IVPSymbolManager
    {
        #region Properties

        /// <summary>
        /// Property which describes the format of the exported symbol list.
        /// </summary>
        EVPSymbolicExportFormat Format { get; set; }

        /// <summary>
        /// Property which caches the difference between cached symbols and the current content of the symboltables.
        /// </summary>
        StringBuilder SymbolStreamCache { get; }

        #endregion

        #region Methode

        /// <summary>
        /// restore is passed on to decide if the cached symbol state is to be restored.
        /// </summary>
        bool InitializeFromProject(bool restore);

        /// <summary>
        /// Builds the symbol export in the set Format and returns it as text.
        /// </summary>
        string PrepareExport();

        /// <summary>
        /// Overload that only prepares the export and reports success; restoreCache controls cache
        /// restore.
        /// </summary>
        bool PrepareExport(bool restoreCache);

        /// <summary>
        /// Update symbols in caching for use within SCL code.
        /// </summary>
        /// <param name="restoreCache">Will not update symbols if restoreCache is false. Force update maybe true if called in consistency (problems during symbol
        /// renaming within SCL etc) or call by consistency did not work or missed - check caller.</param>
        bool UpdateSclSymbolCache(bool restoreCache);

        #endregion
    }
}
