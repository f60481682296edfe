using Pelnolia.VPSystem.VPTypes.Enumeration.Communication;

namespace Pelnolia.VPSystem.VPObjects.VPModuls
{
    /// <summary>
    /// One file to be downloaded to a device, with its bytes, type and location.
    /// </summary>
    public interface IVPDownloadObject
    {
        /// <summary>
        /// Gets or sets the filename of the file that will be downloaded
        /// </summary>
        string           FileName            { get; set; }

        /// <summary>
        /// Gets or sets the byte stream of the file that will be downloaded
        /// </summary>
        byte[]           Stream              { get; set; }

        /// <summary>
        /// Gets or sets the type of the file that will be downloaded
        /// </summary>
        EVPFileTypes     FileType            { get; set; }

        /// <summary>
        /// Gets or sets the location of the file that will be downloaded
        /// </summary>
        EVPFileLocations FileLocation        { get; set; }

        /// <summary>
        /// If the file will be used from memoryCard, the path of the memory card is stored here
        /// </summary>
        string           FilePath            { get; set; }

        /// <summary>
        /// should this file be included in the download or plc compare operation
        /// </summary>
        bool             IsDownloadCheck     { get; set; }

        /// <summary>
        /// The model object this file was built from, untyped.
        /// </summary>
        object           ModelObject         { get; set; }

        /// <summary>
        /// The model object decide if it requires a SDB file checking
        /// </summary>
        bool             SdbCheckRequired    { get; set; }

        /// <summary>
        /// These compile flags are set per file.
        /// </summary>
        bool             HasCompileError     { get; set; }

        bool             IsCompileRequired   { get; set; }
    }
}
