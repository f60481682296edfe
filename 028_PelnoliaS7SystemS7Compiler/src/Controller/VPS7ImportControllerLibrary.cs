using Pelnolia.BuildEnvironment.Contracts;
using Pelnolia.S7System.CompilerManagement.Enumeration;
using Pelnolia.S7System.Enumeration;

namespace Pelnolia.S7System.S7Compiler.Controller
{
    /// <summary>
    /// Importiert den Inhalt einer Simatic Projekt Datei. Hierbei werden Bausteine 
    /// kopiert und disassembliert. Jeder Baustein wird hierbei in ein SIinformationsele
    /// umgewandelt um intern für die Compilierung verarbeitet zu werden.
    /// </summary>
    /// <seealso cref="Pelnolia.S7System.S7Compiler.Controller.VPS7ImportControllerSimatic" />
    public class VPS7ImportControllerLibrary : VPS7ImportControllerSimatic
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VPS7ImportControllerLibrary" /> class.
        /// </summary>
        public VPS7ImportControllerLibrary()
        {
            // The library importer reuses every import step of the Simatic importer; only this
            // compiler type differs, so callers can route library imports separately.
            Type = EVPS7CompilerType.LibraryImport;
        }
    }
}
