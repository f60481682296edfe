/*
 * Keeps the 32 most recent passing entries in memory, newest first. A change flag lets a reader
 * poll WasChanged and fetch a copy with GetEntries, which resets the flag. One lock guards both
 * the buffer and the flag.
 */
namespace EcResources.Logger
{
    using System.Collections.Generic;

    public class MemoryLogger : AbstractLogger
    {
        private const int MaxEntries = 32;

        private readonly List<LogEntry> _logBuffer;

        private readonly object _lock = new object();

        private bool _logBufferChanged;

        public MemoryLogger()
        {
            this._logBuffer = new List<LogEntry>();
        }

        public override void LogMsg(LogEntry logEntry)
        {
            // A null entry fails the assertion and is skipped, or throws when
            // InternalError.ThrowException is set.
            if (InternalError.AssertArgument(logEntry != null, "MemoryLogger.LogMsg: logEntry is null."))
            {
                return;
            }
            if (!this.ProcessMessage(logEntry.LogLevel))
            {
                return;
            }
            lock (this._lock)
            {
                this._logBuffer.Insert(0, logEntry);
                // The newest entry goes to index 0, so trimming removes from the end; with 33
                // entries, count is 1 and only the oldest is dropped.
                int count = this._logBuffer.Count - MaxEntries;
                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        this._logBuffer.RemoveAt(this._logBuffer.Count - 1);
                    }
                }

                this._logBufferChanged = true;
            }
        }

        public bool WasChanged()
        {
            lock (this._lock)
            {
                return this._logBufferChanged;
            }
        }

        public LogEntry[] GetEntries()
        {
            lock (this._lock)
            {
                this._logBufferChanged = false;
                // Returns a copy, so callers can keep it while new entries arrive.
                return this._logBuffer.ToArray();
            }
        }

        public void Clear()
        {
            lock (this._lock)
            {
                this._logBuffer.Clear();
                this._logBufferChanged = true;
            }
        }
    }
}
