namespace EtherCATManager.Tests
{
    using System;
    using System.IO;
    using System.Linq;

    using EcResources;
    using EcResources.Language;
    using EcResources.Logger;

    using Xunit;

    public class EcResourcesTests
    {
        [Fact]
        public void LogMsgById_TakesLevelFromIdRange_AndFormatsLanguageText()
        {
            var manager = new LogManager();
            var memory = new MemoryLogger();
            // Debug threshold, so no level is dropped and only the id decides it.
            memory.SetLogLevel(LogLevel.EDebug);
            manager.RegisterLogger(memory);

            manager.LogMsg(LogMsg.EEniGenerated, "a.xml");
            manager.LogMsg(LogMsg.EStateFileOverwriteDisabled, "s.ecs");
            // The level comes from the id's range alone; this id lands in the error range and its
            // text takes both arguments.
            manager.LogMsg(LogMsg.IDG_DELETE_FILE_FAILED, "b.xml", "denied");

            // Other tests may log through the global logger meanwhile, so entries are picked by text.
            var entries = memory.GetEntries();
            Assert.Equal(LogLevel.EInfo, entries.Single(e => e.Msg.Contains("a.xml")).LogLevel);
            Assert.Equal(LogLevel.EWarn, entries.Single(e => e.Msg.Contains("s.ecs")).LogLevel);
            var error = entries.Single(e => e.Msg == "File 'b.xml' could not be deleted: denied");
            Assert.StartsWith("ERR | ", error.ToString());
            // LogManager instances may share observers through the global logger, so a registered
            // logger must be removed before the test ends.
            manager.UnregisterLogger(memory);
        }

        [Fact]
        public void Logger_DropsLevelsBelowItsThreshold_ExceptionsPass()
        {
            var manager = new LogManager();
            var memory = new MemoryLogger();
            // No SetLogLevel here: the default threshold decides what is dropped.
            manager.RegisterLogger(memory);

            manager.LogDebug("debug");
            manager.LogWarn("warn");
            manager.LogException("Test", new InvalidOperationException("boom"));

            var entries = memory.GetEntries();
            Assert.DoesNotContain(entries, e => e.Msg == "debug");
            Assert.Contains(entries, e => e.Msg == "warn" && e.LogLevel == LogLevel.EWarn);
            // Exceptions go out at ELogFile, which passes a threshold that drops debug.
            Assert.Contains(entries, e => e.Msg.Contains("boom") && e.LogLevel == LogLevel.ELogFile);
            // No registered logger takes debug, so the manager says debug need not be processed.
            Assert.False(manager.ProcessMessage(LogLevel.EDebug));
            manager.UnregisterLogger(memory);
        }

        [Fact]
        public void GlobalLogger_ReachesSubManagerObservers_UntilUnregistered()
        {
            var manager = new LogManager();
            var memory = new MemoryLogger();
            manager.RegisterLogger(memory);

            LogManager.GlobalLogger.LogError("global first");
            // After this call the global logger no longer reaches this memory logger.
            manager.UnregisterLogger(memory);
            LogManager.GlobalLogger.LogError("global second");

            var messages = memory.GetEntries().Select(e => e.Msg).ToList();
            Assert.Contains("global first", messages);
            Assert.DoesNotContain("global second", messages);
        }

        [Fact]
        public void MemoryLogger_KeepsThe32NewestEntries_NewestFirst()
        {
            var memory = new MemoryLogger();
            // 40 entries into a buffer of 32: the oldest 8 (0 to 7) fall out.
            for (var i = 0; i < 40; i++)
            {
                memory.LogMsg(new LogEntry { LogLevel = LogLevel.EInfo, Msg = i.ToString() });
            }

            Assert.True(memory.WasChanged());
            var entries = memory.GetEntries();
            // Reading the entries clears the changed flag.
            Assert.False(memory.WasChanged());
            Assert.Equal(32, entries.Length);
            Assert.Equal("39", entries.First().Msg);
            // The newest 32 run from 39 down to 39 - 31 = 8.
            Assert.Equal("8", entries.Last().Msg);
        }

        [Fact]
        public void FileLogger_TrimsAnOversizedFileToItsTail_AndAppends()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
            try
            {
                // 150 lines of 9 characters plus a line break are at least 1500 bytes, above the
                // 1000-byte limit given below.
                File.WriteAllLines(path, Enumerable.Range(0, 150).Select(i => "line " + i.ToString("D4")));
                Assert.True(new FileInfo(path).Length > 1000);

                using (var logger = new FileLogger(path, false, 1000))
                {
                    logger.LogMsg(new LogEntry { LogLevel = LogLevel.EDebug, Msg = "dropped" });
                    // Debug falls below the default threshold and is dropped; error passes.
                    logger.LogMsg(new LogEntry { LogLevel = LogLevel.EError, Msg = "kept" });
                }

                var lines = File.ReadAllLines(path);
                Assert.True(new FileInfo(path).Length <= 1000);
                // The tail survives the trim, so the last old line sits just before the new entry.
                Assert.Equal("line 0149", lines[lines.Length - 2]);
                Assert.Matches(@"^ERR \| \d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2} \| kept$", lines.Last());
                Assert.DoesNotContain(lines, l => l.Contains("dropped"));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void LogLevelNames_RoundTrip_OthersAreErrors()
        {
            foreach (var level in new[] { LogLevel.EDebug, LogLevel.EInfo, LogLevel.EWarn })
            {
                Assert.Equal(level, LogLevel.EDebug.Parse(level.GetName()));
            }
            // ELogFile shares the name "ERR", so it cannot round-trip and is left out of the loop.
            Assert.Equal("ERR", LogLevel.ELogFile.GetName());
            // Unknown names parse as EError.
            Assert.Equal(LogLevel.EError, LogLevel.EDebug.Parse("xyz"));
        }

        [Fact]
        public void InternalError_ThrowsOnFailedAssert_WhileThrowExceptionIsSet()
        {
            // The throws below hold only while ThrowException is true, so it is checked first.
            Assert.True(InternalError.ThrowException);
            // The Assert helpers return false when nothing failed.
            Assert.False(InternalError.AssertArgument(true));
            Assert.False(InternalError.AssertListArgument(new[] { "a", "b" }));
            Assert.Throws<InternalErrorException>(() => InternalError.Assert(false, "failed"));
            Assert.Throws<InternalErrorException>(() => InternalError.AssertListArgument(new object[] { "a", null }));
            Assert.True(InternalError.DebugAssert(false));
        }

        [Fact]
        public void LanguageManager_FallsBackToEnglish_AndMarksUnknownIds()
        {
            var languages = EcLanguageManager.Instance;
            var active = languages.ActiveLanguageKey;
            try
            {
                // The language manager is process-wide, so the active language is restored in
                // finally.
                languages.ActiveLanguageKey = languages.Languages.First(l => l.Key == 1031);
                Assert.Equal("True", languages[languages.LangParIndex.ParBooleanTrue].Text);
                // An id without text yields "Text [id]" and no exception.
                Assert.Equal("Text [123456]", languages.GetText(123456));
            }
            finally
            {
                languages.ActiveLanguageKey = active;
            }
        }

        [Fact]
        public void OemDefaultsNameThePluginThatTheProgramLoads()
        {
            // PluginManager loads the files that match this mask from the program folder.
            Assert.Equal("Pelnolia.Fieldbus.VPEtherCAT.UI.dll", EcOemDataManager.Instance.Get("PluginSearchMask"));
        }
    }
}
