using System;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPManagement.Caching
{
    /// <summary>
    /// Cache entry level 2 for Specific UDT, FB, DB etc.
    /// </summary>
    public interface IVPS7OnlineFileCacheEntryContent : IDisposable
    {
        /// <summary>
        /// Step7 File number
        /// </summary>
        UInt16 FileNumber { get; }

        /// <summary>
        /// Step7 Binary incl. Header
        /// </summary>
        byte[] Data { get; set; }

        /// <summary>
        /// Type of Content
        /// </summary>
        IVPBlockType Type { get; }

        /// <summary>
        /// Com file extension from file type e.g. ".udt"
        /// </summary>
        string ComFileType { get; }

        /// <summary>
        /// The content is from online read or from aws.
        /// </summary>
        bool IsUpdated { get; set; }
    }
}
