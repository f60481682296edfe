/*
 * Appends log lines to a text file, either keeping one writer open or opening and closing it
 * around each message. The constructor may first trim an oversized file so that only its newest
 * lines remain. A lock guards the writer for LogMsg, Open and Close, and Dispose closes it.
 */
namespace EcResources.Logger
{
    using System;
    using System.IO;

    public class FileLogger : AbstractLogger, IDisposable
    {
        #region Constructors and Destructors

        /// <summary>
        /// A maxFileSize of zero or less disables trimming, and a file that does not exist yet is
        /// not trimmed.
        /// </summary>
        public FileLogger(string filename, bool keepFileOpen = true, long maxFileSize = 0)
        {
            this._filename = filename;
            this._keepFileOpen = keepFileOpen;
            if (maxFileSize > 0 && File.Exists(filename))
            {
                this.CheckMaxFileSize(maxFileSize);
            }
        }

        #endregion

        #region Fields

        private readonly string _filename;

        private readonly bool _keepFileOpen;

        private readonly object _lock = new object();

        private TextWriter _streamWriter;

        #endregion

        #region Public Methods

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Methods

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }
            this.CloseStream();
        }

        #endregion

        #region Public Methods

        public override void LogMsg(LogEntry logEntry)
        {
            // AssertArgument returns true for a null entry, which is then skipped; with
            // InternalError.ThrowException set, it throws instead.
            if (InternalError.AssertArgument(logEntry != null, "FileLogger.LogMsg: logEntry is null."))
            {
                return;
            }

            // ELogWebService entries bypass the level threshold and are always written.
            if (logEntry.LogLevel != LogLevel.ELogWebService && !this.ProcessMessage(logEntry.LogLevel))
            {
                return;
            }
            lock (this._lock)
            {
                // Opens lazily in append mode; if opening fails, the entry is dropped without
                // error.
                if (this._streamWriter == null && !this.OpenStream())
                {
                    return;
                }
                this._streamWriter.WriteLine(logEntry.ToString());
                // Flushed per line so each message reaches the file before LogMsg returns, even
                // while the writer stays open.
                this._streamWriter.Flush();
                if (!this._keepFileOpen)
                {
                    this.CloseStream();
                }
            }
        }

        public bool Open()
        {
            lock (this._lock)
            {
                return this.OpenStream();
            }
        }

        public void Close()
        {
            lock (this._lock)
            {
                this.CloseStream();
            }
        }

        #endregion

        #region Methods

        private bool OpenStream()
        {
            try
            {
                this._streamWriter = new StreamWriter(this._filename, true);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        private void CloseStream()
        {
            if (this._streamWriter != null)
            {
                this._streamWriter.Close();
            }
            // Nulling the field makes the next LogMsg reopen the file.
            this._streamWriter = null;
        }

        /// <summary>
        /// Keeps the tail of the file, about 10% under the limit. Example: a limit of 1000 gives
        /// safetyLoss 100 and a target of 900, so a 1500-byte file is read from offset 600. The
        /// first line read there is discarded because the seek may land inside a line.
        /// </summary>
        private void CheckMaxFileSize(long maxFileSize)
        {
            var logFile = new FileInfo(this._filename);
            if (logFile.Length <= maxFileSize)
            {
                return;
            }
            var tempFile = new MemoryStream();
            using (var strm = new StreamWriter(tempFile))
            {
                using (var XmlReader = new StreamReader(File.OpenRead(this._filename)))
                {
                    var safetyLoss = maxFileSize / 100.0 * 10;
                    var temp = maxFileSize - (long)safetyLoss;
                    var start = logFile.Length - temp;
                    XmlReader.BaseStream.Seek(start, SeekOrigin.Begin);
                    string line;
                    var flag = true;
                    while ((line = XmlReader.ReadLine()) != null)
                    {
                        if (flag)
                        {
                            flag = false;
                            continue;
                        }
                        strm.WriteLine(line);
                    }
                }
            }
            // The kept lines are buffered in memory, so the file is overwritten only after the
            // reader has closed it.
            File.WriteAllBytes(this._filename, tempFile.ToArray());
        }

        #endregion
    }
}
