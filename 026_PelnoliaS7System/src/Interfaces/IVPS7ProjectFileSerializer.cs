using System.Xml.Linq;

using Pelnolia.S7System.Implementation;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// IVPS7ProjectFileSerializer
    /// </summary>
    public interface IVPS7ProjectFileSerializer
    {
        /// <summary>
        /// Materializes the xml data and load the project from file.
        /// </summary>
        /// <returns></returns>
        VPS7ProjectFileSerializerLoadResult LoadProjectXml();

        /// <summary>
        /// Stores the current project to file.
        /// </summary>
        /// <param name="projectXml">The project XML.</param>
        /// <returns></returns>
        bool StoreProjectXml(XElement projectXml);
    }
}
