using EcResources.Logger;

namespace EcViewModel
{
    /// <summary>
    /// The message window: the newest log entries of the main dialog's memory logger, newest
    /// first.
    /// </summary>
    public class MessageWindowViewModel : ViewModelBase
    {
        private readonly MemoryLogger _memoryLogger;

        public MessageWindowViewModel(MemoryLogger memoryLogger)
        {
            _memoryLogger = memoryLogger;
            LogEntries = memoryLogger.GetEntries();
        }

        public LogEntry[] LogEntries { get; private set; }

        /// <summary>
        /// Takes the entries again when something was logged since the last time.
        /// </summary>
        public override void OnRefresh()
        {
            if (!_memoryLogger.WasChanged()) return;
            LogEntries = _memoryLogger.GetEntries();
            OnPropertyChanged("LogEntries");
        }
    }
}
