using System.Collections.Generic;
using System.IO;

namespace EcEniEngine
{
  /// <summary>
  /// Interface for reading ESIs, or ENI cache folder via specific data-source
  /// </summary>
  public interface IEcDataIo
  {
    /// <summary>
    /// The returned product type is one of EVPPelnoliaProductType, with None as 0.
    /// </summary>
    EVPPelnoliaProductType GetProductName();
    /// <summary>
    /// Get stream to read the ESI cache
    /// </summary>
    /// <returns>Stream to read</returns>
    Stream GetReadEsiCacheStream();
    /// <summary>
    /// Get stream to write the ESI cache
    /// </summary>
    /// <returns>Stream to write</returns>
    Stream GetWriteEsiCacheStream();
    /// <summary>
    /// Get handle to read-stream access ESI from source
    /// </summary>
    /// <param name="esiName">File name of ESI</param>
    /// <returns>Stream to read</returns>
    Stream GetReadEsiStream(string esiName);
    /// <summary>
    /// Get handle to read-stream to access a file relativ to an esi
    /// </summary>
    /// <param name="reference">File name of referenced file</param>
    /// <param name="referrer">File name of ESI that includes the referenced file</param>
    /// <returns>Stream to read</returns>
    Stream GetReadRelativeFileStream(string reference, string referrer);
    /// <summary>
    /// Get a reference on existing names of ESIs, or null
    /// </summary>
    /// <returns>Inner contend of a Map, or null if ESIs not exists</returns>
    HashSet<string> GetEsiSet();
    /// <summary>
    /// Add existing ESI from absolut root path of ESI cache folder
    /// Only EsiName used, ESI-path was skipped
    /// </summary>
    /// <param name="esiName">File name with extension (only filename, not path)</param>
    /// <param name="sourceRootPath">Source path to absolut root path of ESI cache folder</param>
    /// <returns>Status</returns>
    bool AddEsi(string esiName, string sourceRootPath);
    /// <summary>
    /// Add reference to ESI
    /// </summary>
    /// <param name="esiName">ESI name to which the reference should be set</param>
    /// <param name="reference">Reference in the ESI cache folder</param>
    bool AddEsiReference(string esiName, string reference);
    /// <summary>
    /// Delete ESI with full path
    /// </summary>
    /// <param name="esiName">File name with extension (only filename, not path)</param>
    /// <returns>true if ESI deleted completly</returns>
    bool DeleteEsi(string esiName);
    /// <summary>
    /// Find an ESI by File name
    /// </summary>
    /// <param name="esiName">File name of ESI</param>
    ///  <returns>full path+filename or null</returns>
    string FindEsi(string esiName);
    /// <summary>
    /// Export ESI from clipboard or xml-spy to destination path with 
    /// destination file name.
    /// If destination file exists, it will overwritten
    /// </summary>
    /// <param name="esiName">Filename in clipboard of ESI</param>
    /// <param name="destFileName">destination path + destination filename</param>
    /// <returns>true if file successful written, false if error was occurred</returns>
    bool ExportEsi(string esiName, string destFileName);
    /// <summary>
    /// Get handle to read-stream access Schema from source
    /// </summary>
    /// <param name="schemaName">File name of Schema</param>
    /// <returns>Stream to read</returns>
    Stream GetReadSchemaStream(string schemaName);
    /// <summary>
    /// Releases stream/file handle(s) to an ESI file and its associates files(s)
    /// All buffers and allocated memory objects associated with 
    /// the file (for with memory mapped files) are freed. Any Windows 
    /// event handles are also closed.
    /// </summary>
    void ReleaseStream(Stream stream);
    /// <summary>
    /// Get stream to read access ECAT master internal files
    /// </summary>
    Stream GetReadEmiStream(string emiName);
    /// <summary>
    /// Get reference/Iterator to existing ecat master internal file names
    /// </summary>
    HashSet<string> GetEmiSet();
    /// <summary>
    /// Create ecat master internal files in EMI-folder
    /// </summary>
    /// <param name="emiName">File name</param>
    Stream CreateEmi(string emiName);
    /// <summary>
    /// Delete emi file
    /// </summary>
    /// <param name="path">path in EMI folder that contains logging files</param>
    bool DeleteEmi(string path);
    string GetLogFileName();
    string GetUserManualFileName();
    string GetUserConfigFileName();
    string GetCapturePath();
    string GetSchemaPath();
  }
}
