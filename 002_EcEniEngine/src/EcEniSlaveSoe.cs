using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using EcResources;
using Logger = EcResources.Logger;

namespace EcEniEngine
{
    /// <summary>
    /// Servo drive profile (SoE) settings for one slave.
    /// </summary>
    public class EcEniSlaveSoe
    {
        /// <summary>
        /// Gets Slave.
        /// </summary>
        public EcEniSlave Slave { get; private set; }

        /// <summary>
        /// Gets or sets init commands.
        /// </summary>
        public ReadOnlyCollection<InitCmd> InitCmds { get; set; }

        /// <summary>
        /// Filled lazily on first access to OdEntries and cleared by Read, so the dictionary is
        /// rebuilt after each reload.
        /// </summary>
        private List<SoeOdEntry> _odEntries;
        /// <summary>
        ///  Gets object dictionary entries.
        /// </summary>
        public List<SoeOdEntry> OdEntries { get { return _odEntries ?? (_odEntries = ReadOfflineOd()); } }

        /// <summary>
        /// Starts with an empty read-only command list so InitCmds is never null before Read.
        /// </summary>
        private EcEniSlaveSoe(EcEniSlave slave)
        {
            Slave = slave;
            InitCmds = new List<InitCmd>().AsReadOnly();
        }

        /// <summary>
        /// Create instance.
        /// </summary>
        /// <param name="slave">Slave</param>
        /// <returns>Instance</returns>
        public static EcEniSlaveSoe Create(EcEniSlave slave)
        {
            // AssertArgument returns true on failure; a null slave gives a null instance.
            if (Logger.InternalError.AssertArgument(slave != null, "EcSlaveSoe: slave is null!"))
            {
                return null;
            }

            var slaveSoe = new EcEniSlaveSoe(slave);
            // Without a mailbox the slave gets no mailbox, state or SoE features, and the instance
            // is returned with an empty command list.
            if (slave.SlaveConfig.Information.Mailbox == null)
            {
                return slaveSoe;
            }

            // Unlike the settings class, features are added without a duplicate check, so calling
            // Create twice for one slave adds them twice.
            slave.Features.Add(EcEniSlave.EFeature.EMailBox);

            if (slave.SlaveConfig.Information.Mailbox.MboxStateSupported)
            {
                slave.Features.Add(EcEniSlave.EFeature.EMailBoxState);
            }

            if (slave.SlaveConfig.Information.Mailbox.SoE == null)
            {
                return slaveSoe;
            }

            slave.Features.Add(EcEniSlave.EFeature.ESoe);

            // Offline dictionary support is decided from the first profile here, while
            // ReadOfflineOd reads the profile from the settings.
            if (slave.SlaveConfig.Information.FirstProfile != null &&
                slave.SlaveConfig.Information.FirstProfile.ObjectDictionary != null &&
                slave.SlaveConfig.Information.FirstProfile.ObjectDictionary.Objects.Count > 0)
            {
                slave.Features.Add(EcEniSlave.EFeature.ESoeOfflineOd);
            }

            return slaveSoe;
        }

        /// <summary>
        /// Read all settings from slave.
        /// </summary>
        public void Read()
        {
            // Commands are read from the dependency view, while add, move and edit work on the
            // information list; each InitCmd keeps its information command for those edits.
            if (Slave.SlaveConfig.Dependency.Mailbox.SoE.SoEInitCommands != null)
            {
                var tmpInitCmds = new List<InitCmd>();
                foreach (EcDependencySoEInitCommand depCmd in Slave.SlaveConfig.Dependency.Mailbox.SoE.SoEInitCommands)
                {
                    // Dependency entries without information are skipped, so the read list can be
                    // shorter than the dependency list.
                    if (depCmd.Information != null)
                    {
                        EcInfoSoEInitCommand infoCmd = depCmd.Information;
                        var engCmd = new InitCmd
                        {
                            Fixed = infoCmd.Fixed,
                            Data = infoCmd.Data,
                            Comment = infoCmd.Comment,
                            Idn = infoCmd.Idn,
                            Chn = infoCmd.Chn,
                            InfoCommandObject = infoCmd
                        };

                        foreach (EcTransitionType transition in infoCmd.Transition)
                        {
                            // Transitions are cast by numeric value, so both transition enums must
                            // keep matching values.
                            engCmd.Transition.Add((EcEniSlaveInitCmd.ETransition)transition);
                        }

                        tmpInitCmds.Add(engCmd);
                    }
                }
                // The list is swapped in whole, so any ItemListInitCmd built on the old collection
                // keeps showing the old commands.
                InitCmds = tmpInitCmds.AsReadOnly();
            }

            // Dropping the cache makes the next OdEntries access rebuild the dictionary from the
            // current configuration.
            _odEntries = null;
        }

        /// <summary>
        /// Read offline object directory entries.
        /// </summary>
        /// <returns>List of entries</returns>
        private List<SoeOdEntry> ReadOfflineOd()
        {
            var odEntries = new List<SoeOdEntry>();
            // An absent or empty dictionary yields an empty list, never null.
            if (Slave.SlaveConfig.Settings.Profile != null && Slave.SlaveConfig.Settings.Profile.ObjectDictionary != null && Slave.SlaveConfig.Settings.Profile.ObjectDictionary.Objects.Count > 0)
            {
                var soeOdCreator = new EcEniSoeOdCreator(Slave);
                // A null result from CreateOd also leaves the list empty.
                var soeOd = soeOdCreator.CreateOd(false);

                if (soeOd != null)
                {
                    foreach (var soeOdObjectPair in soeOd.Objects)
                    {
                        var soeOdEntry = new SoeOdEntry();
                        soeOdEntry.Name = soeOdObjectPair.Value.Name;
                        soeOdEntry.Index = soeOdObjectPair.Value.Index;
                        soeOdEntry.Value = EcTypeConverter.ConvertSoeOdEntry(soeOdObjectPair.Value);
                        soeOdEntry.ValueAsString = EcTypeConverter.ConvertSoeOdEntryToString(soeOdObjectPair.Value);
                        soeOdEntry.EnumValues = EcTypeConverter.ConvertEnumConstants(soeOdObjectPair.Value);
                        soeOdEntry.SoeOdObject = soeOdObjectPair.Value;
                        odEntries.Add(soeOdEntry);
                    }
                }
            }

            return odEntries;
        }

        /// <summary>
        /// Add init command.
        /// </summary>
        /// <param name="initCmd">Command</param>
        /// <returns>True if successful, else false</returns>
        public bool AddInitCmd(InitCmd initCmd)
        {
            // The new command is appended at the end of the information list; a null list means
            // the slave has no SoE command list and nothing is added.
            var listInitCmd = Slave.SlaveConfig.Information.Mailbox.SoE.SoEInitCommands;
            if (listInitCmd == null)
            {
                return false;
            }

            // The new information command is not linked back to initCmd, so the caller should Read
            // again before editing or moving it.
            var infoCmd = new EcInfoSoEInitCommand
            {
                Fixed = initCmd.Fixed,
                Chn = initCmd.Chn,
                Idn = initCmd.Idn,
                Data = initCmd.Data,
                Comment = initCmd.Comment
            };

            foreach (EcEniSlaveInitCmd.ETransition transition in initCmd.Transition)
            {
                infoCmd.Transition.Add((EcTransitionType)transition);
            }

            listInitCmd.Add(infoCmd);

            Slave.Device.UpdateDependencies();

            return true;
        }

        /// <summary>
        /// Change init command.
        /// </summary>
        /// <param name="initCmd">Command</param>
        /// <returns>True if successful, else false</returns>
        public bool EditInitCmd(InitCmd initCmd)
        {
            // Only commands that came from Read carry an information command; one without it
            // cannot be edited.
            if (initCmd.InfoCommand == null)
            {
                return false;
            }

            // Fixed is not copied, so editing never changes whether a command is fixed.
            var infoCmd = initCmd.InfoCommand;
            infoCmd.Chn = initCmd.Chn;
            infoCmd.Idn = initCmd.Idn;
            infoCmd.Data = initCmd.Data;
            infoCmd.Comment = initCmd.Comment;

            // Transitions are replaced in full, not merged.
            infoCmd.Transition.Clear();
            foreach (EcEniSlaveInitCmd.ETransition transition in initCmd.Transition)
            {
                infoCmd.Transition.Add((EcTransitionType)transition);
            }

            Slave.Device.UpdateDependencies();

            return true;
        }

        /// <summary>
        /// Test if init command can be moved.
        /// </summary>
        /// <param name="initCmd">Command</param>
        /// <param name="step">Step</param>
        /// <returns>True if successful, else false</returns>
        public bool CanMoveInitCmd(InitCmd initCmd, int step)
        {
            var listInitCmd = Slave.SlaveConfig.Information.Mailbox.SoE.SoEInitCommands;
            if (listInitCmd == null)
            {
                return false;
            }

            if (initCmd.InfoCommand == null)
            {
                return false;
            }

            var infoCmd = initCmd.InfoCommand;
            var indexCmd = listInitCmd.IndexOf(infoCmd);
            if (indexCmd == -1)
            {
                return false;
            }

            // The target position must lie inside the list; for example index 0 with step -1 is
            // refused.
            if (indexCmd + step < 0 || indexCmd + step >= listInitCmd.Count)
            {
                return false;
            }

            // A command may not be swapped with a fixed one, so fixed commands keep their places.
            if (listInitCmd[indexCmd + step].Fixed)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Move init command.
        /// </summary>
        /// <param name="initCmd">Command</param>
        /// <param name="step">Step</param>
        /// <returns>True if successful, else false</returns>
        public bool MoveInitCmd(InitCmd initCmd, int step)
        {
            // MoveInitCmd does not check the range or fixed target itself; callers must call
            // CanMoveInitCmd first.
            var listInitCmd = Slave.SlaveConfig.Information.Mailbox.SoE.SoEInitCommands;
            if (listInitCmd == null)
            {
                return false;
            }

            if (initCmd.InfoCommand == null)
            {
                return false;
            }

            var infoCmd = initCmd.InfoCommand;
            var indexCmd = listInitCmd.IndexOf(infoCmd);
            if (indexCmd == -1)
            {
                return false;
            }

            // Switch command by command
            var helpCmd = listInitCmd[indexCmd];
            // Swapping the two entries moves the command by step only when step is 1 or -1; larger
            // steps exchange two distant commands.
            listInitCmd[indexCmd] = listInitCmd[indexCmd + step];
            listInitCmd[indexCmd + step] = helpCmd;

            Slave.Device.UpdateDependencies();

            return true;
        }

        /// <summary>
        /// Remove init command.
        /// </summary>
        /// <param name="initCmd">Command</param>
        /// <returns>True if successful, else false</returns>
        public bool RemoveInitCmd(InitCmd initCmd)
        {
            // Removal goes through the settings object, which decides whether the command was
            // present.
            var infoCmd = initCmd.InfoCommand;
            var settings = Slave.SlaveConfig.Settings;
            if (settings == null)
            {
                return false;
            }

            // Dependencies are updated only when something was actually removed.
            if (settings.RemoveSoEInitCommand(infoCmd))
            {
                Slave.Device.UpdateDependencies();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Item list manager for init commands.
        /// </summary>
        public class ItemListInitCmd : EcListHelper.IItemList
        {
            private readonly ReadOnlyCollection<InitCmd> _list;

            /// <summary>
            /// Create instance with initial item list.
            /// </summary>
            /// <param name="list">List</param>
            public ItemListInitCmd(ReadOnlyCollection<InitCmd> list)
            {
                // AssertListArgument returns true on failure, and here a null list throws instead
                // of returning.
                if (Logger.InternalError.AssertListArgument(list, "EcEniSlaveSoe.ItemListInitCmd: list is null!"))
                {
                    throw new ArgumentNullException("list");
                }

                _list = list;
            }

            /// <summary>
            /// Returns the item at the specified index in the item list.
            /// </summary>
            /// <param name="idx">Index</param>
            /// <returns>Item</returns>
            public EcListHelper.IItem Get(int idx)
            {
                return _list[idx];
            }

            /// <summary>
            /// The number of objects in the item list.
            /// </summary>
            /// <returns>Size</returns>
            public int Size()
            {
                return _list.Count;
            }
        }

        /// <summary>
        /// Init command object
        /// </summary>
        public class InitCmd : EcEniSlaveInitCmd
        {
            /// <summary>
            /// Gets or sets Idn.
            /// </summary>
            public uint Idn { get; set; }

            /// <summary>
            /// Gets or sets Chn.
            /// </summary>
            public uint Chn { get; set; }

            /// <summary>
            /// Gets or sets InfoCommandObject. (!Only for internal use!)
            /// </summary>
            public object InfoCommandObject { get; set; }

            /// <summary>
            /// Gets InfoCommand.
            /// </summary>
            internal EcInfoSoEInitCommand InfoCommand
            {
                // The cast throws if InfoCommandObject holds anything other than an information
                // command; a null stays null.
                get { return (EcInfoSoEInitCommand)InfoCommandObject; }
            }

            /// <summary>
            /// Gets or sets Fixed.
            /// </summary>
            public bool Fixed { get; set; }

            /// <summary>
            /// Convert this item object to a string, for placement inside an item list.
            /// </summary>
            /// <returns>Converted string</returns>
            public override string ToListItem()
            {
                // For example Idn 0x1A and Chn 3 give "0x0000001A:03".
                return string.Format("0x{0:X8}:{1:D2}", Idn, Chn);
            }

            /// <summary>
            /// Compute a valid hash-key for this item.
            /// </summary>
            /// <returns>Key</returns>
            public override int ToHashItem()
            {
                // The key is built from the base key, Idn, Chn and Fixed joined as text, so it
                // changes whenever any of them changes.
                var hashItem = string.Empty;
                hashItem += base.ToHashItem();
                hashItem += Idn;
                hashItem += Chn;
                hashItem += Fixed.ToString();
                return hashItem.GetHashCode();
            }
        }

        /// <summary>
        /// Slave Offline Object Directory entry.
        /// </summary>
        public class SoeOdEntry
        {
            /// <summary>
            /// Gets or sets SoEOdObject. (!Only for internal use!)
            /// </summary>
            internal EcEniSoeOdObject SoeOdObject { get; set; }

            /// <summary>
            /// Gets or sets Name.
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// Gets or sets Index.
            /// </summary>
            public uint Index { get; set; }

            /// <summary>
            /// Convert index to a STD 13.2.5.5 compliant instance.
            /// </summary>
            /// <returns>STD 13.2.5.5 instance</returns>
            public string GenerateIndexToWrite()
            {
                // Bit 15 picks P or S, bits 12 to 14 give the drive, and the low 12 bits the
                // number; for example 0x9023 gives "P-1-0035".
                var isP = Index & 0x8000;
                var drive = ((Index >> 12) & 0x7);
                var idn = Index & 0x0FFF;
                return string.Format("{0}-{1}-{2:D4}", isP > 0 ? "P" : "S", drive, idn);
            }

            /// <summary>
            /// Gets or sets Value.
            /// </summary>
            public object Value { get; set; }

            /// <summary>
            /// Gets or sets ValueAsString.
            /// </summary>
            public string ValueAsString { get; set; }

            /// <summary>
            /// Gets or sets EnumValues.
            /// </summary>
            public IEnumerable<EcEniSoeOdEnumConstant> EnumValues { get; set; }

            /// <summary>
            /// Convert new value to a byte array string.
            /// </summary>
            /// <param name="newValue">Value</param>
            /// <returns>String</returns>
            public string ValueToByteArrayString(object newValue)
            {
                return EcTypeConverter.SoeOdEntryValueToByteArrayString(SoeOdObject, newValue);
            }

            /// <summary>
            /// Convert new value to a string.
            /// </summary>
            /// <param name="newValue">Value</param>
            /// <returns>String</returns>
            public string ValueToString(object newValue)
            {
                return EcTypeConverter.SoeOdEntryValueToString(SoeOdObject, newValue);
            }

            /// <summary>
            /// Convert byte array string to a value.
            /// </summary>
            /// <param name="newValue">Value</param>
            /// <returns>Value</returns>
            public object ByteArrayStringToValue(string newValue)
            {
                return EcTypeConverter.SoeOdEntryByteArrayStringToValue(SoeOdObject, newValue);
            }

            /// <summary>
            /// Convert value to a formatted string.
            /// </summary>
            /// <param name="newValue">Value</param>
            /// <returns>String</returns>
            public string ValueToFormattedString(object newValue)
            {
                return EcTypeConverter.SoeOdEntryValueToFormattedString(SoeOdObject, newValue);
            }
        }

        #region Enums

        /// <summary>
        /// STD 13.2.7.4 / Table 409
        /// </summary>
        [Flags]
        public enum EcSoeElementFlags : byte
        {
            /// <summary>
            /// DataState
            /// </summary>
            EDataState = 0x01,

            /// <summary>
            /// Name
            /// </summary>
            EName = 0x02,

            /// <summary>
            /// Attribute
            /// </summary>
            EAttribute = 0x04,

            /// <summary>
            /// Unit
            /// </summary>
            EUnit = 0x08,

            /// <summary>
            /// Min
            /// </summary>
            EMin = 0x10,

            /// <summary>
            /// Max
            /// </summary>
            EMax = 0x20,

            /// <summary>
            /// Value
            /// </summary>
            EValue = 0x40,

            /// <summary>
            /// DefaultValue
            /// </summary>
            EDefaultValue = 0x80,
        }

        /// <summary>
        /// STD 13.2.7.3 / Table 407
        /// </summary>
        public enum EcSoeOpCode : byte
        {
            /// <summary>
            /// Read request
            /// </summary>
            EReadReq = 0x01,

            /// <summary>
            /// Read response
            /// </summary>
            EReadRsp = 0x02,

            /// <summary>
            /// Write request
            /// </summary>
            EWriteReq = 0x03,

            /// <summary>
            /// Write response
            /// </summary>
            EWriteRsp = 0x04,
        }

        #endregion
    }
}
