using System.IO;

namespace EcEniEngine
{
    /// <summary>
    /// Read and write stream on a new temporary file that is deleted when the stream is closed.
    /// </summary>
    public class TempFileStream : FileStream
    {
        public TempFileStream()
            : base(Path.GetTempFileName(), FileMode.Create, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose)
        {
        }
    }
}
