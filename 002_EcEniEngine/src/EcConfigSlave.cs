using System.Linq;

namespace EcEniEngine
{
    /// <summary>
    /// A slave of the configuration: identity, ESI description, the user's settings and the data
    /// derived from both for the ENI (dependency).
    /// </summary>
    public class EcConfigSlave
    {
        public EcConfigSlave(EcConfigDevice device)
        {
            ConfigurationDevice = device;
            Id = new EcConfigSlaveId();
            Information = new EcInfoSlave(this);
            Settings = new EcConfigSlaveSettings(this);
            Dependency = new EcConfigSlaveDependency(this);
        }

        public EcConfigDevice ConfigurationDevice { get; private set; }
        public EcConfigSlaveId Id { get; private set; }
        public EcInfoSlave Information { get; internal set; }
        public EcConfigSlaveSettings Settings { get; private set; }
        public EcConfigSlaveDependency Dependency { get; private set; }

        /// <summary>
        /// Moves the slave to another device configuration.
        /// </summary>
        public void UpdateConfigDevice(EcConfigDevice device)
        {
            ConfigurationDevice = device;
        }

        /// <summary>
        /// Reads the description of the ESI device (Id.DeviceData). A first load also takes the
        /// ESI defaults of the settings; a reload keeps the settings.
        /// </summary>
        public void LoadEsiDefaults(string languageTag, bool reload)
        {
            var data = Id.DeviceData;
            if (data == null || data.DeviceNode == null)
                return;

            var serInfo = new EcSerializationInfo
            {
                FileType = EcSerializationInfo.EFileType.EEsi,
                CurrentXmlSource = Id.EsiFileName,
                LanguageTag = languageTag,
                DeviceConfiguration = ConfigurationDevice
            };
            var info = new EcInfoSlave(this);
            info.DeserializeXml(serInfo, data.DeviceNode, data);
            Information = info;

            if (reload)
                return;

            var mboxOut = info.SyncManagers.FirstOrDefault(sm => sm.Type == EcSyncManagerType.EMboxOut);
            var mboxIn = info.SyncManagers.FirstOrDefault(sm => sm.Type == EcSyncManagerType.EMboxIn);
            Settings.MailBoxOutputSize = mboxOut == null ? null : mboxOut.DefaultSize;
            Settings.MailBoxInputSize = mboxIn == null ? null : mboxIn.DefaultSize;
            if (info.MailboxResponseTimeout > 0)
                Settings.MailboxAccessTimout = info.MailboxResponseTimeout;

            // Slots that must be used get their default module.
            Settings.SlotModulePairs.Clear();
            if (info.Slots != null)
            {
                uint slotNr = 1;
                foreach (var slot in info.Slots)
                {
                    var ident = slot.ModuleIdents.FirstOrDefault(m => m.Default);
                    var module = ident == null ? null : info.Modules.FirstOrDefault(m => m.ModuleIdent == ident.Ident);
                    for (uint i = 0; i < slot.MaxInstances; i++, slotNr++)
                    {
                        if (module != null && i < slot.MinInstances)
                            Settings.SlotModulePairs.Add(new EcConfigSlotModulePair(slotNr, slot, module, null));
                    }
                }
            }
        }

        /// <summary>
        /// Derives the slave's part of the ENI from description and settings.
        /// </summary>
        public void UpdateDependency()
        {
            var engine = ConfigurationDevice == null ? null : ConfigurationDevice.EniEngine;
            Settings.UpdateModuleData(engine == null ? null : engine.ModulesCache);
            Dependency.Update();
        }
    }
}
