/*
 * Routes the application's log output to NLog loggers fetched by name. On first access the
 * singleton creates the log directory, rotates the numbered session files, obtains the exception,
 * info and email loggers, and subscribes Trace to logging-message events. Plain messages go
 * through Trace to the info logger with the severity prefixed. Exceptions go to the exception
 * logger and then, when enabled and no debugger is attached, a dialog asks the user whether to
 * send an email with the exception and the current log. A single flag, also exposed as
 * IsDebugEnabled, lets that dialog appear only once until it is set again.
 */
using System;
using System.Diagnostics;
using System.IO;
using NLog;
using Pelnolia.VPSystem.VPLogging.Language;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.DialogFactory;
using Pelnolia.VPSystem.VPTypes.Constants;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPLogging
{
    public class VPLogReportingManager : IVPLogManager
    {
        #region Fields

        private readonly Logger _fileExceptionLogger;
        private readonly Logger _fileInfoLogger;
        private readonly Logger _emailExceptionLogger;
        /// <summary>
        /// The current session's file, which the fatal path reads in full into the email body.
        /// </summary>
        private readonly string _pathToLogfile = Path.Combine(VPFileManager.Instance.BasePathToLogDir, $"session.0.log");
        /// <summary>
        /// Rotation keeps at most ten files, session.0.log through session.9.log.
        /// </summary>
        private const int MaxFiles = 10;

        #endregion

        #region Singleton

        private static readonly object Objectlock = new object();
        private static volatile VPLogReportingManager _instance;

        public static VPLogReportingManager Instance
        {
            get
            {
                if (_instance != null)
                    return _instance;
                lock (Objectlock)
                {
                    if (_instance == null)
                    {
                        _instance = new VPLogReportingManager();
                    }
                }

                return _instance;
            }
        }

        private VPLogReportingManager()
        {
            // The directory must exist before rotation; rotation then runs before any logger is
            // fetched.
            Directory.CreateDirectory(VPFileManager.Instance.BasePathToLogDir);
            ArchiveFiles();
            _fileExceptionLogger = LogManager.GetLogger("logExToFile");
            _fileInfoLogger = LogManager.GetLogger("loginfo");
            _emailExceptionLogger = LogManager.GetLogger("emailSender");

            // String payloads of LOGGING_MESSAGE events are written through Trace at Info
            // severity.
            VPDynamicEventManager.Instance.RegisterHandler<string>(VPBindingManager.Instance, SVPSystemEventKeys.LOGGING_MESSAGE, Trace);
        }
        #endregion

        #region redirector



        private void ArchiveFiles()
        {
            var target = VPFileManager.Instance.BasePathToLogDir;
            if (string.IsNullOrWhiteSpace(target))
                return;
            // With MaxFiles at 10 this is session.9.log, the oldest file, removed to free its
            // name.
            var deleteFile = Path.Combine(target, $"session.{MaxFiles - 1}.log");
            try
            {
                // Löschen, wenn vorhanden
                if (File.Exists(deleteFile))
                {
                    File.Delete(deleteFile);
                }
                // Verschieben von 8 auf 9 , 7 auf 8, ... , 0 auf 1. 
                for (int i = MaxFiles - 2; i >= 0; i--)
                {
                    var name = $"session.{i}.log";
                    if (File.Exists(Path.Combine(target, name)))
                    {
                        File.Move(Path.Combine(target, name),
                            Path.Combine(target, $"session.{i + 1}.log"));
                    }
                }
            }
            catch
            {
                //  ignored
            }
        }

        public static void FatalException(string msg, Exception ex) => Instance.LogFatalException(msg, ex);

        public void ReconfigureLogfilePath(string path)
        {
            // Both targets, ErrorLog and InfoLog, are pointed at the same path, and
            // ReconfigExistingLoggers applies the change to loggers already created.
            var fileTargetException = (NLog.Targets.FileTarget)NLog.LogManager.Configuration.FindTargetByName("ErrorLog");
            var fileTargetMessage = (NLog.Targets.FileTarget)NLog.LogManager.Configuration.FindTargetByName("InfoLog");
            fileTargetException.FileName = path;
            fileTargetMessage.FileName = path;
            NLog.LogManager.ReconfigExistingLoggers();
        }

        /// <summary>
        /// One-shot switch: after the first fatal exception handled without a debugger it is
        /// cleared whatever the user answers.
        /// </summary>
        private bool _isEmailLoggingEnabled = true;
        private void LogFatalException(string msg, Exception ex)
        {
            _fileExceptionLogger.FatalException(msg, ex);
            // Flushing first pushes buffered entries out before the log file is read for the
            // email.
            LogManager.Flush();

            if (_isEmailLoggingEnabled && !Debugger.IsAttached)
            {
                // The email is sent only when the dialog returns OkButton; its title and texts
                // come from the logging language manager by id.
                if (VPDialogProviderFactory.ShowUserRequestDialog(
                    VPSystemLoggingLanguageManager.Instance.GetText(12000001),
                    VPSystemLoggingLanguageManager.Instance.GetText(12000002),
                    VPSystemLoggingLanguageManager.Instance.GetText(12000003),
                    null,
                    EVPMessageButtons.OK | EVPMessageButtons.NOTOK,
                    "/Pelnolia.Icons;component/Basic/CriticalError_128.png") == EVPDialogButtonTypes.OkButton)
                {
                    // The body holds type, message and stack trace, then the same for one level of
                    // inner exception, then the whole log file.
                    var text = $"\nException type: {ex.GetType()}\nException message: {ex.Message}\nStack trace: {ex.StackTrace}\n";
                    if (ex.InnerException != null)
                    {
                        text = $"{text}\n\nInner Exception type: {ex.InnerException.GetType()}\nInner Exception message: {ex.InnerException.Message}\nInner Stack trace: {ex.InnerException.StackTrace}\n";
                    }

                    text = $"{text}\n\nLogfile:\n{File.ReadAllText(_pathToLogfile)}";
                    _emailExceptionLogger.FatalException(text, ex);
                }
                _isEmailLoggingEnabled = false;
            }
        }

        /// <summary>
        /// Writes an info message to the log file
        /// </summary>
        /// <param name="msg"></param>
        public static void Trace(string msg)
        {
            Trace(msg, VPLogCategory.Info);
        }

        /// <summary>
        /// Writes a message of the see <see cref="VPLogCategory"/> severity  to the log file
        /// </summary>
        /// <param name="msg">the message</param>
        /// <param name="severity">the severity</param>
        public static void Trace(string msg, VPLogCategory severity)
        {
            // Every message is logged at NLog Trace level with the category as prefix, e.g.
            // "[Info] - started".
            Instance._fileInfoLogger.Trace($"[{severity}] - {msg}");
        }

        public void Write(object sender, string message, Exception ex, VPLogCategory severity)
        {
            // The severity is ignored, so every exception write takes the fatal path, including
            // the dialog.
            FatalException(message, ex);
        }

        public void Write(object sender, string message, VPLogCategory severity)
        {
            Trace(message, severity);
        }

        bool IVPLogManager.IsDebugEnabled
        {
            // The interface property reads and writes the email switch directly.
            get => _isEmailLoggingEnabled;
            set => _isEmailLoggingEnabled = value;
        }

        public void Write(object sender, string message)
            => ((IVPLogManager)this).Write(sender, message, VPLogCategory.Debug);

        #endregion
    }
}
