using Pelnolia.S7System.Implementation;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// IVPS7ProjectFileSerializerFactory
    /// </summary>
    public interface IVPS7ProjectFileSerializerFactory
    {
        /// <summary>
        /// Gets the file serializer <see cref="IVPS7ProjectFileSerializer"/>.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns></returns>
        IVPS7ProjectFileSerializer GetFileSerializer(string filePath);
    }
}
