using System;
using System.Collections.Generic;
using System.Linq;

namespace EcEniEngine
{
    /// <summary>
    /// The user's settings of a configured slave: address, name, PDO assignment, mailbox, groups,
    /// copy links, variable names and patches of the generated init commands.
    /// </summary>
    public class EcConfigSlaveSettings
    {
        public enum ESafetyDeviceType
        {
            ENoSafetyDevice,
            ESlave,
            EMaster
        }

        [Flags]
        public enum MdpFeatureFlag
        {
            ENone = 0,
            EMdpPdos = 0x0001,
            EMdpCoeInitCmds = 0x0002,
            EMdpAll = EMdpPdos | EMdpCoeInitCmds
        }

        List<EcInfoPdo> _inputPdos;
        List<EcInfoPdo> _outputPdos;
        List<EcInfoCoEInitCommand> _coeInitCommands;

        public EcConfigSlaveSettings(EcConfigSlave slave)
        {
            Slave = slave;
            PreviousPort = new EcConfigPortConnection();
            SlotModulePairs = new EcConfigSlotModulePairList();
            GroupSettings = new EcConfigSlaveGroupSettings();
            SlaveToSlaveCopyLinks = new List<EcConfigSlaveToSlaveCopyLink>();
            AliasList = new List<EcConfigVariableAlias>();
            Patches = new List<EcEniSlavePatch.Entry>();
            MdpFeatures = MdpFeatureFlag.EMdpAll;
            CheckVendorId = true;
            UseLrw = true;
            MailboxAccessTimout = 2000;
            MailboxPollPeriod = 0;
            MailboxStateMode = EcMboxStateModeType.EMboxState;
        }

        /// <summary>
        /// The slave configuration these settings belong to.
        /// </summary>
        public EcConfigSlave Slave { get; private set; }

        public uint PhysAddr { get; set; }
        public string CustomName { get; set; }
        public uint UniqueId { get; set; }
        public bool HasPreviousPort { get; set; }
        public EcConfigPortConnection PreviousPort { get; private set; }
        public bool CheckVendorId { get; set; }

        /// <summary>
        /// Process data is exchanged with LRW; false uses LRD and LWR.
        /// </summary>
        public bool UseLrw { get; set; }

        public uint MailboxAccessTimout { get; set; }
        public uint MailboxPollPeriod { get; set; }
        public EcMboxStateModeType MailboxStateMode { get; set; }
        public uint? MailBoxInputSize { get; set; }
        public uint? MailBoxOutputSize { get; set; }

        /// <summary>
        /// The mailbox state is read from the process image (the slave maps it and polling is off).
        /// </summary>
        public bool MboxStateSupported
        {
            get
            {
                var info = Slave.Information;
                return info.Mailbox != null && info.Mailbox.MboxStateSupported && MailboxStateMode != EcMboxStateModeType.EPolling;
            }
        }

        public ESafetyDeviceType SafetyDeviceType { get; set; }

        public bool IsImportedSafetySlave
        {
            get { return SafetyDeviceType == ESafetyDeviceType.ESlave; }
        }

        public MdpFeatureFlag MdpFeatures { get; set; }

        public bool HasMdpFeature(MdpFeatureFlag flag)
        {
            return (MdpFeatures & flag) != 0;
        }

        /// <summary>
        /// No module data is generated: the device is not modular, or its MDP features are off.
        /// </summary>
        public bool IsMdpFeatureDisabled()
        {
            return !Slave.Information.MdpSupported || MdpFeatures == MdpFeatureFlag.ENone;
        }

        public EcConfigSlotModulePairList SlotModulePairs { get; private set; }
        public EcConfigSlaveGroupSettings GroupSettings { get; private set; }
        public List<EcConfigSlaveToSlaveCopyLink> SlaveToSlaveCopyLinks { get; private set; }
        public List<EcConfigVariableAlias> AliasList { get; private set; }
        public List<EcEniSlavePatch.Entry> Patches { get; private set; }

        /// <summary>
        /// CoE init commands of the parameters set for a slave described in XML (EcEniSlaveXml),
        /// built from the values current at each dependency update; null without such a slave.
        /// </summary>
        internal Func<IEnumerable<EcInfoCoEInitCommand>> XmlSlaveInitCommands { get; set; }

        /// <summary>
        /// Assigned input PDOs. For a modular device these are the device PDOs followed by the
        /// PDOs of the modules in the slots; otherwise the ESI list itself.
        /// </summary>
        public List<EcInfoPdo> InputPdos
        {
            get { return _inputPdos ?? Slave.Information.InputPdos; }
        }

        public List<EcInfoPdo> OutputPdos
        {
            get { return _outputPdos ?? Slave.Information.OutputPdos; }
        }

        /// <summary>
        /// CoE init commands of the slave, for a modular device completed by the module commands.
        /// </summary>
        public List<EcInfoCoEInitCommand> CoEInitCommands
        {
            get
            {
                if (_coeInitCommands != null)
                    return _coeInitCommands;
                var mailbox = Slave.Information.Mailbox;
                return mailbox != null && mailbox.CoE != null ? mailbox.CoE.CoEInitCommands : null;
            }
        }

        public List<EcInfoSoEInitCommand> SoEInitCommands
        {
            get
            {
                var mailbox = Slave.Information.Mailbox;
                return mailbox != null && mailbox.SoE != null ? mailbox.SoE.SoEInitCommands : null;
            }
        }

        /// <summary>
        /// Profile in use: the device profile, for a modular device with the objects of the
        /// modules in the slots added.
        /// </summary>
        public EcInfoProfile Profile { get; private set; }

        /// <summary>
        /// Rebuilds the lists that a modular device derives from its slot assignment.
        /// </summary>
        internal void UpdateModuleData(EcConfigModulesCache cache)
        {
            var info = Slave.Information;
            Profile = info.FirstProfile;
            if (IsMdpFeatureDisabled())
            {
                _inputPdos = null;
                _outputPdos = null;
                _coeInitCommands = null;
                return;
            }

            var pairs = SlotModulePairs.Where(p => p != null && p.Module != null).OrderBy(p => p.UsedSlotNumber).ToList();
            if (cache != null)
            {
                foreach (var pair in pairs)
                    pair.Data = cache.Get(pair.Module, pair.Slot, pair.UsedSlotNumber);
            }
            if (HasMdpFeature(MdpFeatureFlag.EMdpPdos))
            {
                _inputPdos = info.InputPdos.Concat(pairs.SelectMany(p => p.Data.InputPdos)).ToList();
                _outputPdos = info.OutputPdos.Concat(pairs.SelectMany(p => p.Data.OutputPdos)).ToList();
            }
            else
            {
                _inputPdos = null;
                _outputPdos = null;
            }
            var coe = info.Mailbox != null ? info.Mailbox.CoE : null;
            if (coe != null && HasMdpFeature(MdpFeatureFlag.EMdpCoeInitCmds))
                _coeInitCommands = coe.CoEInitCommands.Concat(pairs.SelectMany(p => p.Data.CoEInitCommands)).ToList();
            else
                _coeInitCommands = null;

            var moduleProfiles = pairs.Select(p => p.Data.Profile).Where(p => p != null && p.ObjectDictionary != null).ToList();
            if (moduleProfiles.Count > 0)
            {
                var profile = new EcInfoProfile { ObjectDictionary = new EcInfoOd() };
                if (Profile != null)
                {
                    profile.ProfileNo = Profile.ProfileNo;
                    profile.ChannelCount = Profile.ChannelCount;
                    profile.DiagMessages = Profile.DiagMessages;
                }
                foreach (var source in new[] { Profile }.Concat(moduleProfiles))
                {
                    if (source == null || source.ObjectDictionary == null)
                        continue;
                    foreach (var type in source.ObjectDictionary.DataTypes)
                        profile.ObjectDictionary.DataTypes[type.Key] = type.Value;
                    foreach (var obj in source.ObjectDictionary.Objects)
                        profile.ObjectDictionary.Objects[obj.Key] = obj.Value;
                }
                Profile = profile;
            }
        }

        /// <summary>
        /// Removes the CoE and SoE init commands that are not fixed by the ESI.
        /// </summary>
        /// <returns>Number of removed commands.</returns>
        public uint RemoveNonFixedInitCmds()
        {
            var mailbox = Slave.Information.Mailbox;
            if (mailbox == null)
                return 0;
            var removed = 0;
            if (mailbox.CoE != null)
                removed += mailbox.CoE.CoEInitCommands.RemoveAll(c => !c.Fixed);
            if (mailbox.SoE != null)
                removed += mailbox.SoE.SoEInitCommands.RemoveAll(c => !c.Fixed);
            return (uint)removed;
        }

        public bool RemoveSoEInitCommand(EcInfoSoEInitCommand cmd)
        {
            var mailbox = Slave.Information.Mailbox;
            return cmd != null && mailbox != null && mailbox.SoE != null && mailbox.SoE.SoEInitCommands.Remove(cmd);
        }

        /// <summary>
        /// Removes a CoE init command of the slave; commands of modules cannot be removed.
        /// </summary>
        public bool RemoveCoEInitCommand(EcInfoCoEInitCommand cmd)
        {
            var mailbox = Slave.Information.Mailbox;
            return cmd != null && mailbox != null && mailbox.CoE != null && mailbox.CoE.CoEInitCommands.Remove(cmd);
        }
    }
}
