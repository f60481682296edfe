/*
 * Rebuilds an EcDevice's slaves, groups, topology tree and per-slave configuration from an ENI
 * file. Import first has the engine-side device load the file. Then, with notifications and
 * process-image updates cached, the private overloads copy the result into the EcDevice: they
 * clear all slaves, create one EcSlave per ENI slave, recreate the groups, rebuild the tree links,
 * and finally hand each slave pair to ImportEniSlave. A map from ENI slave to created slave,
 * filled in the first stage, is how every later stage finds its counterpart. ImportEniSlave is
 * public and static and copies one ENI slave's settings, DC, MDP, PDO, sync-unit, mailbox init
 * commands and variables onto an existing EcSlave.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EcEniEngine;

namespace EcCore {
    /// <summary>
    /// Holds the target device; each successful import replaces that device's slaves and their
    /// configuration with the file's content.
    /// </summary>
    internal class EcEniImport {
        private readonly EcDevice _device;
        public EcEniImport(EcDevice device) {
            _device = device;
        }

        /// <summary>
        /// Returns false without touching the EcDevice when the engine cannot load the file, and
        /// false when copying fails. Dependencies are refreshed with UpdateDependencies(true) only
        /// after a successful copy and only when skipUpdateDependencies is false.
        /// </summary>
        public bool Import(string fileName,  bool skipUpdateDependencies = false)
        {
            if (!_device.EniFile.Device.ImportEni(fileName)) {
                return false;
            }

            // Caching is switched on around the copy so that its many slave and tree changes are
            // held back, and it is switched off again afterwards even when the copy returned
            // false.
            _device.SetCaching(EcDevice.ECaching.ENoNotifications |
                               EcDevice.ECaching.ENoProcessImageUpdate);

            var ret = ImportEni(_device.EniFile);

            _device.SetCaching(EcDevice.ECaching.EOff);

            if (!ret) {
                return false;
            }

            if (skipUpdateDependencies) {
                return true;
            }

            _device.UpdateDependencies(true);
            return true;
        }

        private bool ImportEni(EcEniFile eniFile) {
            return ImportEni(eniFile.Device);
        }

        private bool ImportEni(EcEniDevice eniDevice) {
            // Error display is suppressed during the copy, and the previous HideErrors value is
            // put back afterwards.
            var hideError = _device.AppInstance.HideErrors;
            _device.AppInstance.HideErrors = true;

            // This sets the same caching flags as Import, so the EOff below turns caching off
            // before Import's own EOff call.
            _device.SetCaching(EcDevice.ECaching.ENoNotifications |
                               EcDevice.ECaching.ENoProcessImageUpdate);

            var ret = ImportEni(_device, eniDevice);

            _device.SetCaching(EcDevice.ECaching.EOff);

            _device.AppInstance.HideErrors = hideError;

            return ret;
        }

        private static bool ImportEni(EcDevice device, EcEniDevice eniDevice) {
            // The progress bar is advanced after each stage. Whenever Update returns false, the
            // import stops and returns false, and the device keeps whatever slaves, groups and
            // tree entries were already created.
            using (var progressBar = EcProgressBar.Create(3)) {
                eniDevice.VerifyUpdateDependencies(true);

                // Existing slaves are removed first, so the device ends up holding only the slaves
                // listed in the ENI.
                device.ClearAllSlaves();

                // busAddress ends as the highest ENI slave address, or 1 if there are no slaves or
                // every address is lower. Created slaves are numbered above it, so no temporary
                // address matches an address from the file. Example: ENI addresses 1001 and 1002
                // give temporary addresses 1003 and 1004 with names Slave_1003 and Slave_1004,
                // which the final loop replaces with the ENI values.
                var busAddress = 1U;

                foreach (var slave in eniDevice.Slaves) {
                    if (slave.Address >= busAddress) {
                        busAddress = slave.Address;
                    }
                }

                // Maps each ENI slave to its created EcSlave; the group, tree and per-slave stages
                // all look slaves up here.
                var slaveDict = new Dictionary<EcEniSlave, EcSlave>();
                foreach (var slave in eniDevice.Slaves) {

                    var ecSlave = EcSlave.CreateSlave(device, slave.VendorId, slave.ProductCode, slave.RevisionNo);

                    // A slave that cannot be created for its vendor, product and revision aborts
                    // the whole import with false, and slaves added before it stay in the device.
                    if (ecSlave == null) {
                        return false;
                    }

                    ecSlave.Address = ++busAddress;
                    ecSlave.Name = $"Slave_{busAddress:D4}";

                    device.AddSlave2(ecSlave);
                    slaveDict.Add(slave, ecSlave);
                }

                if (!progressBar.Update()) {
                    return false;
                }

                foreach (var eniGroup in eniDevice.Groups) {
                    // The head slave goes first, followed by the group's members. ENI slaves with
                    // no created counterpart are left out of the list passed to Create.
                    var slaves = new List<EcEniSlave> {eniGroup.HeadSlave};
                    slaves.AddRange(eniGroup.Slaves);

                    var ecSlaves = new List<EcSlave>();

                    foreach (var s in slaves)
                    {
                        if (slaveDict.ContainsKey(s))
                        {
                            ecSlaves.Add(slaveDict[s]);
                        }
                    }

                    // Group settings are copied only when Create returns true and the group can
                    // then be found by its slave list; otherwise the ENI group is dropped without
                    // failing the import.
                    if (device.GroupsData.Create(ecSlaves, true))
                    {
                        var g = device.GroupsData.GetGroupBySlaves(ecSlaves);
                        if (g != null)
                        {
                            g.PinGroup = eniGroup.PinGroup;
                            // With separate offsets, a missing in or out offset becomes 0;
                            // otherwise both take the shared PdiOffset. Example:
                            // UseSeparateInOutOffset true, PdiInOffset 8 and PdiOutOffset null
                            // give an in offset of 8 and an out offset of 0.
                            g.PdiInOffset = eniGroup.UseSeparateInOutOffset ? eniGroup.PdiInOffset ?? 0 : eniGroup.PdiOffset;
                            g.PdiOutOffset = eniGroup.UseSeparateInOutOffset ? eniGroup.PdiOutOffset ?? 0 : eniGroup.PdiOffset;
                            g.HcIdentificationValue = eniGroup.HcIdentificationValue;
                            device.GroupsData.Update(g, true);
                        }
                    }
                }

                if (!progressBar.Update()) {
                    return false;
                }

                var headOfGroup = false;

                var tree = device.Tree;
                // Each sorted tree entry names a slave address and, for slave entries, a parent
                // slave address and port. These addresses are resolved back to created slaves
                // through slaveDict.
                foreach (var k in EcEniDevice.EniDeviceTree.FromEcDevice(eniDevice).SortedEntries) {
                    // Parent stays null for entry types other than master and slave, which
                    // includes EHcSlave entries, and the HC branch below does not use it.
                    EcTreeDevice parent = null;
                    if (k.Type == EcEniDevice.EniDeviceTree.EntryType.EMaster) { 
                        parent = device;
                    } else if(k.Type == EcEniDevice.EniDeviceTree.EntryType.ESlave) {
                        var s = eniDevice.Slaves.FirstOrDefault(s1 => s1.Address == k.ParentSlave);
                        // An entry whose parent address matches no ENI slave is skipped rather
                        // than failing the import.
                        if (s == null) {
                            continue;
                        }

                        parent = slaveDict[s];
                    }

                    var slave = eniDevice.Slaves.FirstOrDefault(s1 => s1.Address == k.Slave);
                    if (slave == null) {
                        continue;
                    }

                    var ecSlave = slaveDict[slave];

                    // HC slave entries are attached to the device with type data made of a fresh
                    // group id, uint.MaxValue and an undefined port, instead of through a port
                    // link.
                    if (k.Type == EcEniDevice.EniDeviceTree.EntryType.EHcSlave) {
                        var p = EcSlave.SlavePort.PortName.EPortUndef;
                        var data = new uint[]
                        {
                            tree.GenNextGroupId(EcTree.EntryType.EHcSlave),
                            uint.MaxValue,
                            (uint) p
                        };

                        tree.Add(new EcTree.Entry()
                        {
                            Dst = device,
                            Src = ecSlave,
                            Type = EcTree.EntryType.EHcSlave,
                            TypeDataAsUintArray = data
                        });
                    }
                    else {
                        if (k.Type == EcEniDevice.EniDeviceTree.EntryType.EMaster) {
                            // Only master entries update headOfGroup, so when several exist the
                            // last one decides.
                            headOfGroup = slave.IsHeadOfHcGroup();
                        }

                        // A port that maps to uint.MaxValue adds no link, which leaves that slave
                        // unconnected in the tree.
                        var portId = EcTree.PortNameToPort(k.ParentPort);
                        if (portId != uint.MaxValue) {
                            tree.Add(parent, ecSlave, portId);
                        }
                    }
                }

                // When the slave on the master entry heads an HC group, the master entry is turned
                // into an HC slave entry with its own group id, built the same way as the HC
                // entries added above.
                if (headOfGroup)
                {
                    var e = tree.Entries.FirstOrDefault(e1 => e1.Type == EcTree.EntryType.EMaster);
                    if (e != null)
                    {
                        e.Type = EcTree.EntryType.EHcSlave;
                        var p = EcSlave.SlavePort.PortName.EPortUndef;
                        e.TypeDataAsUintArray = new[]
                            {
                                tree.GenNextGroupId(EcTree.EntryType.EHcSlave),
                                uint.MaxValue,
                                (uint) p
                            };
                    }

                    // Collects the HC slave entries in ascending address order, with the converted
                    // master entry placed in front.
                    var slaves = tree.Entries.Where(e1 => e1.Type == EcTree.EntryType.EHcSlave && e1.Src is EcSlave)
                        .OrderBy(e2 => ((EcSlave) e2.Src).Address).ToList();

                    slaves.Insert(0, e);

                    // Removing and re-adding each entry in turn moves these entries to the end of
                    // the entry list, in this list's order.
                    foreach (var s in slaves)
                    {
                        tree.Entries.Remove(s);
                        tree.Entries.Add(s);
                    }
                }

                if (!progressBar.Update()) {
                    return false;
                }

                // Slaves receive their ENI name and address only here, after all group and tree
                // links were made with the slave objects, and this replaces the temporary values.
                foreach (var slave in eniDevice.Slaves) {
                    var ecSlave = slaveDict[slave];

                    if (ecSlave != null) {
                        ecSlave.Name = slave.Name;
                        ecSlave.Address = slave.Address;
                        ImportEniSlave(slave, ecSlave);
                    }
                }

                if (!progressBar.Update()) {
                    return false;
                }
            }

            // Runs after the progress bar is disposed and only when every stage succeeded; Import
            // may run UpdateDependencies(true) afterwards as well.
            device.UpdateDependencies(false);

            return true;
        }

        /// <summary>
        /// Copies one ENI slave's configuration onto newSlave section by section. Each list section
        /// runs EcListHelper.Update with a modifier for newSlave, the ENI list as source and the
        /// slave's own list as target, and then writes the slave's list back. Optional sections run
        /// only when the ENI slave reports the matching feature.
        /// </summary>
        public static void ImportEniSlave(EcEniSlave eniSlave, EcSlave newSlave) {
            var settings = EcSlaveCfgSettings.CreateSettings(eniSlave);
            newSlave.SettingsData.Write(settings, false);

            // XML slave values are copied only when the engine default enables this and both sides
            // carry XML data that the new slave supports.
            if (EcEniEngineDefaults.EnableXmlSlaveSupport &&
                eniSlave.XmlSlaveData != null &&
                newSlave.XmlSlaveData != null &&
                newSlave.XmlSlaveData.IsSupported) {

                EcListHelper.CopyStringDictionary(eniSlave.XmlSlaveData.Values,
                    newSlave.XmlSlaveData.Values);
                newSlave.XmlSlaveData.WriteXmlValues(newSlave.XmlSlaveData.Values, false);
            }

            if (eniSlave.IsSupported(EcEniSlave.EFeature.EDc)) {
                // The DC cycle time is kept on the engine device. When it differs, newSlave's
                // engine device takes the ENI value and is updated and re-verified before the DC
                // settings are written.
                if (eniSlave.Device.SettingsData.CycleTimeUs !=
                    newSlave.EniSlave.Device.SettingsData.CycleTimeUs) {
                    newSlave.EniSlave.Device.SettingsData.CycleTimeUs = eniSlave.Device.SettingsData.CycleTimeUs;
                    newSlave.EniSlave.Device.SettingsUpdate(newSlave.EniSlave.Device.SettingsData, false);
                    newSlave.EniSlave.Device.VerifyUpdateDependencies(false);
                }

                var dcSettings = EcSlaveCfgDc.CreateSettings2(eniSlave);
                newSlave.DcData.Write2(dcSettings, false);
            }

            if (eniSlave.IsSupported(EcEniSlave.EFeature.EMdp)) {
                newSlave.MdpData.Settings.DownloadSlotCfg = eniSlave.MdpData.DownloadSlotConfiguration;
                newSlave.MdpData.UpdateSettings();

                EcListHelper.Update(new EcSlaveCfgMdp.Modifier(newSlave, newSlave.EniSlave),
                    new EcEniSlaveMdp.ItemListSlotModule(eniSlave.MdpData.SlotModulePairs),
                    new EcSlaveCfgMdp.ItemListSlotModule(newSlave.MdpData.SlotModulePairs));

                newSlave.MdpData.WriteSlotModulePairs(newSlave.MdpData.SlotModulePairs, false);
            }

            var modifier = new EcSlaveCfgPdo.Modifier(newSlave, newSlave.EniSlave);
            var overflow = false;

            // Update reports overflow through the out flag. In that case the PDO list is written
            // first, and the update runs a second time against the written list.
            if (EcListHelper.Update(modifier,
                    new EcEniSlavePdo.ItemListPdo(eniSlave.PdosData.Pdos),
                    new EcSlaveCfgPdo.ItemListPdo(newSlave.PdosData.Pdos), out overflow)) {
                if (overflow) {
                    newSlave.PdosData.WritePdos(newSlave.PdosData.Pdos, false);

                    EcListHelper.Update(modifier,
                        new EcEniSlavePdo.ItemListPdo(eniSlave.PdosData.Pdos),
                        new EcSlaveCfgPdo.ItemListPdo(newSlave.PdosData.Pdos));
                }
            }

            // PDOs are written in every case, including when Update returned false, and before the
            // sync units are updated.
            newSlave.PdosData.WritePdos(newSlave.PdosData.Pdos, false);

            EcListHelper.Update(new EcSlaveCfgPdo.ModifierSu(newSlave, newSlave.EniSlave),
                new EcEniSlavePdo.ItemListSyncUnit(eniSlave.PdosData.SyncUnits),
                new EcSlaveCfgPdo.ItemListSyncUnit(newSlave.PdosData.SyncUnits));
            newSlave.PdosData.WriteSyncUnits(newSlave.PdosData.SyncUnits, false);


            if (eniSlave.IsSupported(EcEniSlave.EFeature.ECoe)) {
                // Init commands that the ENI marks as generated-only are filtered out, so only the
                // remaining commands are passed as the source.
                EcListHelper.Update(new EcSlaveCfgCoe.Modifier(newSlave, newSlave.EniSlave),
                    new EcEniSlaveCoe.ItemListInitCmd(
                        eniSlave.CoeData.InitCmds.Where(c => !eniSlave.CoeData.IsGeneratedOnlyInitCmd(c)).ToList()
                            .AsReadOnly()),
                    new EcSlaveCfgCoe.ItemListInitCmd(newSlave.CoeData.InitCmds));

                newSlave.CoeData.WriteInitCmds(newSlave.CoeData.InitCmds, false);
            }

            if (eniSlave.IsSupported(EcEniSlave.EFeature.ESoe)) {
                EcListHelper.Update(new EcSlaveCfgSoe.Modifier(newSlave, newSlave.EniSlave),
                    new EcEniSlaveSoe.ItemListInitCmd(eniSlave.SoeData.InitCmds),
                    new EcSlaveCfgSoe.ItemListInitCmd(newSlave.SoeData.InitCmds));

                newSlave.SoeData.WriteInitCmds(newSlave.SoeData.InitCmds, false);
            }

            if (eniSlave.IsSupported(EcEniSlave.EFeature.EAoe)) {
                // AoE settings are converted and written before the AoE init commands are updated.
                EcSlaveCfgAoe.ConvertSettings(eniSlave.AoeData.Settings, newSlave.AoeData.Settings);

                newSlave.AoeData.Write(newSlave.AoeData.Settings, false);

                EcListHelper.Update(new EcSlaveCfgAoe.Modifier(newSlave, newSlave.EniSlave),
                    new EcEniSlaveAoe.ItemListInitCmd(eniSlave.AoeData.InitCmds),
                    new EcSlaveCfgAoe.ItemListInitCmd(newSlave.AoeData.InitCmds));

                newSlave.AoeData.WriteInitCmds(newSlave.AoeData.InitCmds, false);
            }

            if (eniSlave.IsSupported(EcEniSlave.EFeature.EEoe)) {
                EcSlaveCfgEoe.ConvertSettings(newSlave, eniSlave.EoeData.Settings, newSlave.EoeData.Settings);

                // Write receives null here; the converted values were placed in
                // newSlave.EoeData.Settings above.
                newSlave.EoeData.Write(null, false);
            }

            // Configured variables are cleared first, so the update starts from an empty target
            // list.
            newSlave.VariablesData.ConfigVariables.Clear();

            EcListHelper.Update(
                new EcSlaveCfgVariables.Modifier(newSlave, newSlave.EniSlave),
                new EcEniSlaveVariables.ItemListVariable(eniSlave.VariablesData.Variables),
                new EcSlaveCfgVariables.ItemListVariable(newSlave.VariablesData.ConfigVariables));

            newSlave.VariablesData.WriteVariables(newSlave.VariablesData.ConfigVariables, false);

            EcListHelper.Update(
                new EcSlaveCfgVariables.ModifierAliasList(newSlave, newSlave.EniSlave),
                new EcEniSlaveVariables.ItemListAliasVariable(eniSlave.VariablesData.AliasList),
                new EcSlaveCfgVariables.ItemListAliasVariable(newSlave.VariablesData.ConfigAliasList));

            newSlave.VariablesData.WriteAliasList(newSlave.VariablesData.ConfigAliasList, false);
        }
    }
}
