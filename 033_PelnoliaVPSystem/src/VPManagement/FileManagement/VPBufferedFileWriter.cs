namespace Pelnolia.VPSystem.VPManagement.FileManagement
{
    using System.IO;
    using System.Text;

    /// <summary>
    /// Collects text lines in memory and appends them to a file in the log folder. The lines are
    /// written on Flush or once the buffer passes its size; a file past its size is started anew.
    /// </summary>
    public class VPBufferedFileWriter
    {
        private const long BytesPerMb = 1024 * 1024;
        private readonly object _lock = new object();
        private readonly StringBuilder _buffer = new StringBuilder();
        private readonly string _filePath;
        private readonly long _maxFileSize;
        private readonly long _maxBufferSize;

        public VPBufferedFileWriter(string fileName, int maxFileSizeInMb, int maxBufferSizeInMb)
        {
            foreach (var invalid in Path.GetInvalidFileNameChars())
            {
                fileName = fileName.Replace(invalid, '_');
            }
            _filePath = Path.Combine(VPFileManager.Instance.BasePathToLogDir, fileName);
            _maxFileSize = maxFileSizeInMb * BytesPerMb;
            _maxBufferSize = maxBufferSizeInMb * BytesPerMb;
        }

        public void AddFileContent(string line)
        {
            lock (_lock)
            {
                _buffer.AppendLine(line);
                if (_buffer.Length >= _maxBufferSize)
                {
                    Flush();
                }
            }
        }

        public void Flush()
        {
            lock (_lock)
            {
                if (_buffer.Length == 0)
                {
                    return;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
                if (File.Exists(_filePath) && new FileInfo(_filePath).Length >= _maxFileSize)
                {
                    File.Delete(_filePath);
                }
                File.AppendAllText(_filePath, _buffer.ToString());
                _buffer.Clear();
            }
        }
    }
}
