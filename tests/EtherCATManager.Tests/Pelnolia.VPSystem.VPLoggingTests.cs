namespace EtherCATManager.Tests
{
    using System;
    using System.IO;

    using NLog;
    using NLog.Config;
    using NLog.Targets;

    using Pelnolia.VPSystem.VPLogging;
    using Pelnolia.VPSystem.VPManagement;

    using Xunit;

    /// <summary>
    /// One fixture for the whole class, so the logger singleton is made once, after the log folder
    /// has been redirected.
    /// </summary>
    public class PelnoliaVPSystemVPLoggingTests : IClassFixture<PelnoliaVPSystemVPLoggingTests.SessionLogDir>
    {
        /// <summary>
        /// Points the log folder at a temp folder holding an older session before the logger is
        /// first made, so its start-up rotation runs there.
        /// </summary>
        public class SessionLogDir
        {
            /// <summary>
            /// A fresh folder per run, so the rotation never meets files left by another run.
            /// </summary>
            public readonly string Dir = Path.Combine(Path.GetTempPath(), "vplogging-" + Guid.NewGuid().ToString("N"));

            public SessionLogDir()
            {
                Directory.CreateDirectory(Dir);
                File.WriteAllText(Path.Combine(Dir, "session.0.log"), "previous session");
                // Index 9 is the last slot; the rotation has to delete it.
                File.WriteAllText(Path.Combine(Dir, "session.9.log"), "oldest session");
                // This must run before VPLogReportingManager.Instance is first read, or the
                // start-up rotation happens in the default folder.
                VPFileManager.Instance.SetBasePathToLogDir(Dir);
                LogManager.Configuration = new LoggingConfiguration();
                Manager = VPLogReportingManager.Instance;
            }

            public IVPLogManager Manager { get; }
        }

        private readonly SessionLogDir _logDir;

        public PelnoliaVPSystemVPLoggingTests(SessionLogDir logDir) => _logDir = logDir;

        [Fact]
        public void Start_RotatesTheSessionFiles_AndDropsTheTenth()
        {
            // Rotation shifts each session file up one index. session.0 becomes session.1, and
            // session.9 would become a tenth file, so it is removed.
            Assert.Equal("previous session", File.ReadAllText(Path.Combine(_logDir.Dir, "session.1.log")));
            Assert.False(File.Exists(Path.Combine(_logDir.Dir, "session.0.log")));
            Assert.False(File.Exists(Path.Combine(_logDir.Dir, "session.9.log")));
        }

        [Fact]
        public void Write_GoesOutAtTraceLevel_WithTheCategoryAsPrefix()
        {
            var memory = new MemoryTarget("InfoLog") { Layout = "${level}|${message}" };
            var config = new LoggingConfiguration();
            config.AddRuleForAllLevels(memory, "loginfo");
            LogManager.Configuration = config;

            _logDir.Manager.Write(this, "bus scanned", VPLogCategory.Warning);
            _logDir.Manager.Write(this, "no category");

            // Both writes go out at Trace whatever the category. A write without a category is
            // prefixed "[Debug]".
            Assert.Equal(new[] { "Trace|[Warning] - bus scanned", "Trace|[Debug] - no category" }, memory.Logs);
        }

        [Fact]
        public void ReconfigureLogfilePath_MovesBothFileTargets_AndAnExceptionIsLoggedFatal()
        {
            var config = new LoggingConfiguration();
            // Both file targets start on old.log. The reconfigure must move each of them, or one
            // of the assertions below fails.
            config.AddRuleForAllLevels(new FileTarget("ErrorLog") { FileName = Path.Combine(_logDir.Dir, "old.log"), Layout = "${level}|${message}" }, "logExToFile");
            config.AddRuleForAllLevels(new FileTarget("InfoLog") { FileName = Path.Combine(_logDir.Dir, "old.log"), Layout = "${level}|${message}" }, "loginfo");
            LogManager.Configuration = config;
            var newPath = Path.Combine(_logDir.Dir, "moved.log");

            _logDir.Manager.ReconfigureLogfilePath(newPath);
            // Off, the flag keeps the error-report prompt from opening.
            _logDir.Manager.IsDebugEnabled = false;
            _logDir.Manager.Write(this, "connected", VPLogCategory.Info);
            _logDir.Manager.Write(this, "write failed", new InvalidOperationException("boom"), VPLogCategory.Warning);
            LogManager.Flush();

            var text = File.ReadAllText(newPath);
            Assert.Contains("Trace|[Info] - connected", text);
            // The exception overload logs at Fatal and without the "[category] - " prefix.
            Assert.Contains("Fatal|write failed", text);
            // Nothing was written before the move, so old.log must never be created.
            Assert.False(File.Exists(Path.Combine(_logDir.Dir, "old.log")));
        }
    }
}
