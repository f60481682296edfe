namespace EtherCATManager.Tests
{
    using System;
    using System.IO;

    using EcCore;
    using EcEniEngine;
    using EcViewModel.DialogsVM;

    using Xunit;

    /// <summary>
    /// File > EMI Files: an EMI of our own is added into the EMI folder and deleted from it.
    /// </summary>
    public class EmiFilesTests
    {
        [Fact]
        public void AddedEmi_IsSavedIntoTheEmiFolderAndListedAfterARestart_DeleteRemovesTheFile()
        {
            var dir = Path.Combine(Path.GetTempPath(), "EmiFilesTests" + Guid.NewGuid().ToString("N"));
            var emiDir = Path.Combine(dir, "EMI");
            Directory.CreateDirectory(emiDir);
            var own = Path.Combine(dir, "Own.emi");
            File.WriteAllText(own, @"<?xml version=""1.0""?><Emi Version=""1.0""><Name>Own_EtherCATManager</Name><Description>Own master</Description></Emi>");
            // GlobalIoManager is static, so it is restored in finally for the other tests.
            var globalIo = EcEniFile.GlobalIoManager;
            try
            {
                EcEniFile.GlobalIoManager = new EcDefaultFileIo { EmiPath = emiDir + Path.DirectorySeparatorChar };
                var emiManager = new EcEmiManager();
                // The empty EMI folder is loaded first, so CanLoadEmi checks against the EMIs
                // already there.
                emiManager.Load();

                // What the dialog's Add does with the file that its open file dialog returns.
                var emi = new EcEmi();
                emi.Load(own);
                Assert.True(emiManager.CanLoadEmi(emi));
                emi.Save();
                // Save writes into the EMI folder under the EMI's Name plus ".emi", not back to
                // the opened file.
                Assert.Equal(Path.Combine(emiDir, "Own_EtherCATManager.emi"), emi.FileName);

                // A new manager reads the folder again, so the EMI must come from disk.
                var restarted = new EcEmiManager();
                restarted.Load();
                Assert.Single(restarted.Emis, e => e.FileName == emi.FileName && e.Description == "Own master");

                var dialog = new EditEmiFilesDialogViewModel(restarted) { SelectedFile = emi.FileName };
                dialog.DeleteCommand.Execute(null);
                Assert.Empty(dialog.Files);
                Assert.False(File.Exists(emi.FileName));
                // The file itself is gone, not just the dialog's list entry.
                restarted = new EcEmiManager();
                restarted.Load();
                Assert.Empty(restarted.Emis);
            }
            finally
            {
                EcEniFile.GlobalIoManager = globalIo;
                try { Directory.Delete(dir, true); } catch (IOException) { }
            }
        }
    }
}
