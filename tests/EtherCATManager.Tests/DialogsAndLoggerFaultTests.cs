namespace EtherCATManager.Tests
{
    using System.Linq;

    using EcCore;

    using EcResources.Logger;

    using EcViewModel.DialogsVM;
    using EcViewModel.ItemVM;

    using Xunit;

    public class DialogsAndLoggerFaultTests : IClassFixture<EcEniEngineEsiFolder>
    {
        [Fact]
        public void SubManagerUnregister_KeepsLoggersRegisteredDirectlyOnTheGlobalOne()
        {
            var direct = new MemoryLogger();
            // This logger is registered on the global logger directly and not through any
            // sub-manager. Unregistering from a new sub-manager must not drop it.
            LogManager.GlobalLogger.RegisterLogger(direct);
            try
            {
                var manager = new LogManager();
                var memory = new MemoryLogger();
                manager.RegisterLogger(memory);
                manager.UnregisterLogger(memory);

                LogManager.GlobalLogger.LogError("after sub-manager cleanup");
                Assert.Contains(direct.GetEntries(), e => e.Msg == "after sub-manager cleanup");
            }
            finally
            {
                // The global logger is process-wide, so the logger is removed even on failure to
                // keep it out of other tests.
                LogManager.GlobalLogger.UnregisterLogger(direct);
            }
        }

        [Fact]
        public void GroupDialog_ForASlaveHeadingNoGroup_IgnoresEdits()
        {
            var app = new EcAppInstance();
            var device = app.Configuration.CreateDevice(null);
            Assert.True(app.Configuration.AddDevice(device));
            var slave = device.CreateSlave(EcEniEngineEsiFolder.VendorId, EcEniEngineEsiFolder.ProductCode, EcEniEngineEsiFolder.RevisionNo);
            Assert.True(device.AppendSlave(slave));
            // A slave that heads no group is the precondition for the dialog ignoring edits.
            Assert.Null(device.GroupsData.GetGroupByHeadSlave(slave));

            var dialog = new GroupDialogViewModel(slave);
            dialog.GroupName = "Group 1";
            dialog.MsuId = 7;
            dialog.IdentificationValue = 5;
            // All edits are dropped: the name stays empty and MsuId stays 0.
            Assert.Equal("", dialog.GroupName);
            Assert.Equal(0, dialog.MsuId);
        }

        [Fact]
        public void CoeRow_WithAPendingValueButNoEntry_ShowsThePendingValue()
        {
            var row = new InitCmdsViewModelCoeItem { ValueToWrite = "0x1234" };
            // With no OD entry, the row's pending ValueToWrite is shown instead.
            Assert.Equal("0x1234", CoeOdViewModelCoeOdTypeHelper.ConvertCoeOdEntryToString(null, row));
        }

        [Fact]
        public void EmiGroupDialog_RefusesADuplicateDescription_WhenNamesAreGivenToo()
        {
            var dialog = new EditEmiGroupDialogViewModel
            {
                Names = new[] { "Group A" }.ToList(),
                Descriptions = new[] { "Drives" }.ToList(),
                Name = "Group B",
                Description = "Drives",
            };
            // The description "Drives" is taken, so applying is refused even though the name
            // "Group B" is new.
            Assert.False(dialog.ApplyChangesCommand.CanExecute(null));
            dialog.Description = "Sensors";
            Assert.True(dialog.ApplyChangesCommand.CanExecute(null));
        }
    }
}
