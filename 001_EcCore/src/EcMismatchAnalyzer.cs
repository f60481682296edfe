using System;
using System.Collections.Generic;
using System.Linq;
using EcMasterDotNet;
using EcEniEngine;
using EcResources;

namespace EcCore
{
    /// <summary>
    ///     EC-Mismatch-Analyzer.
    /// </summary>
    public class EcMismatchAnalyzer
    {
        /// <summary>
        ///      Creates a diff list between the actual config state in the hardware and the program
        ///      Code can be used for example in a unit test like follows:
        /// 
        ///          class TestMismatchAnalyzer
        ///          {
        ///              public bool CompareActualConfigWithReference()
        ///              {
        ///                  EcConfiguration cfg = new EciConfiguration();
        ///                  if (!cfg.Open("CX9020\\configuration.xml"))
        ///                      return false;
        ///  
        ///                  EcMismatchAnalyzer.Item[] diffArrFromSut = EcMismatchAnalyzer.Create(cfg.Devices[0], cfg);
        ///                  if (diffArrFromSut == null)
        ///                      return false;
        ///  
        ///                  return true;// your check is done here, check if any file is not ok
        ///               }
        ///          }
        /// 
        /// </summary>
        /// <param name="device">An EC device</param>
        /// <param name="configuration">Optional ENI configuration for reading extended module info "0xF030"</param>
        /// <returns>json mismatch object informations</returns>
        static public  Item[] Create(EcDevice device, EcConfiguration configuration = null)
        {
            return Analyzer.CreateDiffList(device, configuration);
        }

        #region temp data structures

        /// <summary>
        /// Mismatch diff item
        /// </summary>
        public class Item
        {
            public string Name { get; set; }
            public string CfgSlave { get; set; }
            public string CfgSlaveRev { get; set; }
            public string CfgSlaveAlias { get; set; }
            public string BusSlave { get; set; }
            public string BusSlaveRev { get; set; }
            public string BusSlaveAlias { get; set; }
            public bool Different { get; set; }
        }

        /// <summary>
        /// Slave module
        /// </summary>
        private class Module
        {
            public String Name;
            public string Type;
        }

        /// <summary>
        /// Slave instance
        /// </summary>
        private class Slave
        {
            public String Name;
            public string Rev;
            public string Type;
            public string Alias;
            public List<Module> Modules;
        }

        /// <summary>
        /// Slave group instance
        /// </summary>
        private class SlaveGroup
        {
            public uint GroupId;
            /// <summary>
            /// Slaves keep the order in which they were read. CreateDiffList relies on this order
            /// to pair configured and bus slaves.
            /// </summary>
            public readonly List<Slave> Elems = new List<Slave>();
        }
        #endregion


        /// <summary>
        /// Analyzer class
        /// </summary>
        private class Analyzer
        {
            readonly EcDevice _device;
            readonly EcConfiguration _configuration;
            bool _slaveListsRead;

            /// <summary>
            /// Analyzer
            /// </summary>
            /// <param name="device">EC device</param>
            /// <param name="configuration">Optional configuration for reading extended module data from eni file.</param>
            private Analyzer(EcDevice device, EcConfiguration configuration)
            {
                this._device = device;
                this._configuration = configuration;
            }

            /// <summary>
            /// Creates a diff list and returns the diff items
            /// </summary>
            /// <param name="device">Ec device instance</param>
            /// <param name="configuration">Optional configuration for reading extended module data from eni file.</param>
            /// <returns>Returns a diff list of different items. If an error occurs it returns null</returns>
            public static Item[] CreateDiffList(EcDevice device, EcConfiguration configuration = null)
            {
                // When the assertion reports that device is null, null is returned instead of an
                // array.
                if (EcResources.Logger.InternalError.AssertArgument(device !=null, "EcMismatchAnalyzer.CreateDiffList: device is null!"))
                    return null;

                Analyzer analyzer = new Analyzer(device, configuration);

                var diffSlaveListCfg = new List<SlaveGroup>();
                var diffSlaveListBus = new List<SlaveGroup>();
                analyzer.ReadSlaveLists(diffSlaveListCfg, diffSlaveListBus);
                if (!analyzer._slaveListsRead)
                    return null;

                List<Item> diffList = analyzer.CreateDiffList(diffSlaveListCfg, diffSlaveListBus);

                // turning back a double protected array that we can serialize.
                if (diffList != null)
                    return diffList.ToArray();

                // error
                return null;
            }

            /// <summary>
            /// Reads the actual bus slave configuration and the configuration load into getting a array of diffrent slave data
            /// </summary>
            /// <param name="slaveListCfg">List for saving the configuration data</param>
            /// <param name="slaveListBus">List for saving of actual slave configuration in hardware</param>
            private void ReadSlaveLists(List<SlaveGroup> slaveListCfg, List<SlaveGroup> slaveListBus)
            {
                ReadSlaveLists(this._device, slaveListCfg, slaveListBus);
            }

            /// <summary>
            /// Is the core of this host application. It reads the actual configuration from the actual bus environment 
            /// (ENI, offset, modul management, etc.) and reads the configuration that is loaded to the master. The result
            /// is the difference list which contains the actual diffs.
            /// </summary>
            private void ReadSlaveLists(EcDevice device, List<SlaveGroup> slaveListCfg, List<SlaveGroup> slaveListBus)
            {
                using (var bar = EcEniEngine.EcProgressBar.Create(3))
                {
                    EcMasterUnit.SlaveInf[] slaveList;
                    EcMasterUnit.SlaveCfg[] cfgSlaveList;

                    // Read slave list and and slave configuration list from master
                    if (device.MasterUnit.ReadSlaveLists(out slaveList, out cfgSlaveList))
                    {
                        // The bar was created with three steps, one per stage. If Update returns
                        // false, the method stops and leaves the lists partly filled or empty.
                        if (!bar.Update()) 
                            return;

                        // Bus slaves are copied into SlaveCfg so that CreateGroupList can handle
                        // both sides the same way. Name is left empty, so bus rows take their name
                        // from the configured side only.
                        var busSlaveList = new EcMasterUnit.SlaveCfg[slaveList.Length];
                        for (int m = 0; m < slaveList.Length; m++)
                        {
                            var slave = slaveList[m];
                            busSlaveList[m] = new EcMasterUnit.SlaveCfg
                            {
                                VendorId = slave.VendorId,
                                ProductCode = slave.ProductCode,
                                RevisionNo = slave.RevisionNo,
                                SerialNo = slave.SerialNo,
                                StationAddress = slave.StationAddress,
                                DlStatus = slave.DlStatus,
                                Name = "",
                            };
                        }

                        List<EcMasterUnit.HcGroupIdElem> info;

                        // Read group id for every configured slave
                        if (device.MasterUnit.ReadHcGroupIds(out info))
                        {
                            if (!bar.Update()) 
                                return;

                            // Create group list with existing configuration
                            CreateGroupList(device, cfgSlaveList, info, slaveListCfg, true);
                            if (!bar.Update()) 
                                return;

                            // Create group list with actual bus config
                            CreateGroupList(device, busSlaveList, info, slaveListBus, false);
                            _slaveListsRead = !EcProgressBar.WasCancelPressed();
                        }
                    }
                }

            }

            /// <summary>
            /// Based on the slave configuration and the set of hc group id the method creates a slave type list that
            /// contains the slave configuration sort by the group id.
            /// </summary>
            /// <param name="device">The EtherCAT device</param>
            /// <param name="cfgSlaveList">The configuration list</param>
            /// <param name="info">The hc id information set</param>
            /// <param name="slaveList">The slave diff list</param>
            /// <param name="cfg">Reading CFG list (loading configuration) or reading BUS list (actual configuration)</param>
            private void CreateGroupList(EcDevice device, IEnumerable<EcMasterUnit.SlaveCfg> cfgSlaveList, List<EcMasterUnit.HcGroupIdElem> info, List<SlaveGroup> slaveList, bool cfg)
            {
                // iterate configured slaves
                foreach (var slave in cfgSlaveList)
                {
                    // On cancel, the groups built so far are kept and the dummy group below is not
                    // added.
                    if (EcProgressBar.WasCancelPressed()) return;

                    var json = new Slave
                    {
                        Name = slave.Name,
                        Rev = string.Format("0x{0:X8}", slave.RevisionNo),
                        Alias = device.MasterUnit.GetStationAliasAddress(slave.StationAddress, cfg) + "",
                        Type = GetSlaveType(device, slave.StationAddress, slave.VendorId, slave.ProductCode, slave.RevisionNo),
                        Modules = GetSlaveModuleList(device, slave.StationAddress, (ushort)(cfg ? 0xF030 : 0xF050)) // get modules of bus slave
                    };


                    // Slaves with no matching entry in info fall into group 0, together with any
                    // slave whose group id really is 0.
                    uint slaveHcGroupId = 0;

                    // find hc group id
                    foreach (var groupElem in info)
                        if (groupElem.ConfigPhysAddr == slave.StationAddress)
                        {
                            slaveHcGroupId = groupElem.HcGroupId;
                            break;
                        }

                    // try to find group
                    var sGroup = slaveList.FirstOrDefault(slaveGroup => slaveGroup.GroupId == slaveHcGroupId);

                    //  new group?
                    if (sGroup == null)
                    {
                        sGroup = new SlaveGroup {GroupId = slaveHcGroupId};
                        slaveList.Add(sGroup);
                    }

                    // finally add slave into list
                    sGroup.Elems.Add(json);

                }

                // Always leaves at least one group, with GroupId 0, so the group-matching loop in
                // CreateDiffList still has something to compare against.
                if (slaveList.Count == 0) // add dummy object if list would be empty
                    slaveList.Add(new SlaveGroup());
            }

            /// <summary>
            /// Gets the slave type (slave name) via the vendor id, product code and revision no. Loaded ESIs and their content will be used.
            /// </summary>
            /// <param name="device">The Ec device object</param>
            /// <param name="address">The slave address</param>
            /// <param name="vendorId">The vendor id</param>
            /// <param name="productCode">The product id</param>
            /// <param name="revisionNo">The revision id</param>
            /// <returns>Name of this slave as string</returns>
            private string GetSlaveType(EcDevice device, ushort address, uint vendorId, uint productCode, uint revisionNo)
            {
                string name = device.AppInstance.EsiManager.GetSlaveType(vendorId, productCode, revisionNo);

                if (name != null)
                    return String.Format("{0} [{1}]", name, address);

                // Unknown devices are shown as vendor id and product code in hex, for example
                // "0002:044C2C52". Known ones show the ESI name with the station address in
                // brackets.
                return String.Format("{0:X4}:{1:X8}", vendorId, productCode);// in case of unknown ESI return vendor and product no

            }

            /// <summary>
            /// Based on the SM-MM entry for 0x1C12 MM and MM Parameters COEs and a given ENI configuration the method
            /// returns a Module type list with the name and type description.
            /// </summary>
            /// <param name="device">The EC device</param>
            /// <param name="address">Slave address</param>
            /// <param name="idx">Depending on 0xF030 or 0xF050</param>
            /// <returns>If an error occurs it returns null</returns>
            private List<Module> GetSlaveModuleList(EcDevice device, UInt16 address, ushort idx)
            {
                var moduleList = new List<Module>();    // list that will be returned

                if (device.MasterUnit == null)
                    return moduleList;

                EcSlave slave = device.Slaves.FirstOrDefault(s => s.Address == address);

                if (slave == null)
                    return moduleList;

                if (!slave.IsSupportedByEniSlave(EcEniSlave.EFeature.EMdp)) // if module management is not activated
                    return moduleList;

                // When the master reports a bus mismatch, no modules are read and the slave shows
                // no module rows.
                if (device.MasterUnit.IsBusMisMatch)
                    return moduleList;

                // The master is brought up to at least Init, and the slave below to at least
                // PreOp, before module ids are read through the master. If either state change
                // fails, an empty list is returned.
                if (device.MasterUnit.GetMasterState() < EcEtherCatState.EInit)
                    if (!device.MasterUnit.SetMasterState(EcEtherCatState.EInit))
                        return moduleList;

                if (device.MasterUnit.GetSlaveStateByAddress(address) < EcEtherCatState.EPreop)
                    if (!device.MasterUnit.SetSlaveStateByAddress(address, EcEtherCatState.EPreop))
                        return moduleList;

                // Read module data from ENI SlaveConfiguration
                EcSlaveCfgMdp cfgMdp = slave.MdpData;

                if (cfgMdp == null)
                    return moduleList;

                // read name of module
                string name = "<Slot>";

                // The name of the first ENI slot is used as the label for every slot row.
                if (slave.MdpData.Slots.Count >= 1 && !String.IsNullOrEmpty(slave.MdpData.Slots[0].Name))
                    name = cfgMdp.Slots[0].Name;

                // Read actual module Ids
                var moduleIdList = ReadModuleList(device, slave, device.GetSlaveId(slave), // Read Module IDs from Master
                    slave.IsSupportedByEniSlave(EcEniSlave.EFeature.ECoeCompleteAccess),  // actual slave supports Complete Access?
                    idx);   // 0xF030 or 0xF050

                if (moduleIdList == null)
                    return moduleList;

                // create display entries
                for (int m = 0; m < moduleIdList.Count; m++)
                {
                    var module = new Module
                    {
                        Name = String.Format("Slot {0:D3}: {1}", m + 1, name), // Slot name
                        Type = moduleIdList[m] + ""
                    };

                    // An id of 0 marks an empty slot and is shown as "-". A non-zero id without an
                    // MDP module entry keeps its decimal id as the type.
                    if (moduleIdList[m] > 0)
                    {
                        // Find module object
                        EcSlaveCfgMdp.ModuleEntry mdpModule = cfgMdp.FindModuleEntry(moduleIdList[m]);
                        if (mdpModule != null)
                            module.Type = mdpModule.Name;
                    }
                    else
                        module.Type = "-";  // Name for empty module

                    moduleList.Add(module);
                }
                return moduleList;
            }

            /// <summary>
            /// Loads the module list from the ENI configuration
            /// </summary>
            /// <param name="device">EC device</param>
            /// <param name="slave">EC slave</param>
            /// <returns>Null if an error occurs</returns>
            private EcSlaveCfgMdp LoadModuleListFromConfigTree(EcDevice device, EcSlave slave)
            {
                if (_configuration == null)
                    return null;

                foreach (var cfgDevice in _configuration.Devices)
                {
                    if (cfgDevice.Name.Equals(device.Name))
                    {
                        foreach (var cfgSlave in cfgDevice.Slaves)
                        {
                            // A configured slave must match both the display name and the address.
                            // The first such slave found in a device with the same name wins.
                            if (cfgSlave != null && cfgSlave.DisplayName.Equals(slave.DisplayName) && cfgSlave.Address == slave.Address)
                                return cfgSlave.MdpData;
                        }
                    }
                }
                return null;
            }

            /// <summary>
            /// Based on MM State 0x1C12,MM Mapping 0x1C12 and Module Parameters  0xF030 or 0xF050 the method returns the
            /// module list that represents the YX Modules attached to the Ethernet Bus Coupler.
            /// </summary>
            /// <param name="device">Ec Device</param>
            /// <param name="slave">Ec Slave</param>
            /// <param name="slaveId">Slave Id</param>
            /// <param name="completeAccessIsSupported">true if complete acceess is supported by slave</param>
            /// <param name="idx">Selects Module Type Parameter MM or Module Parameter MDP (0xF030/0xF050)</param>
            /// <returns>If method fails it will return null; An empty list may occur if the module configuration and access fails</returns>
            private List<uint> ReadModuleList(EcDevice device, EcSlave slave, UInt32 slaveId, bool completeAccessIsSupported, ushort idx)
            {
                // Get MM's via COE
                var moduleListDic =
                    slave.Device.MasterUnit.ReadSlotModuleList(slaveId, completeAccessIsSupported, idx,
                        slave.Address) ?? new Dictionary<uint, uint>();

                // relevant list
                var relevantModuleList = moduleListDic.Where(m => m.Value != 0).ToList();
                // Only non-zero entries set the length, so trailing empty slots never appear. When
                // no slot holds a module, the length is 0 and the list stays empty.
                uint maxModuleNoWithContent = relevantModuleList.Count > 0 ? relevantModuleList.Max(m => m.Key) : 0;

                var moduleList = new List<uint>();

                // Builds a dense list indexed by slot number minus one, up to the highest slot
                // with a non-zero module id. Slots missing from the dictionary become 0. Example:
                // keys {1:7, 3:9, 4:0} give a maximum of 3 and the list [7, 0, 9]; the trailing
                // zero entry for slot 4 is dropped.
                for (uint m = 0; m < maxModuleNoWithContent; m++)
                {
                    if (moduleListDic.ContainsKey(m + 1))
                        moduleList.Add(moduleListDic[m + 1]);
                    else
                        moduleList.Add(0);
                }


                // Lists read with 0xF050 are returned as read, even when empty. The fallback to
                // the ENI slot configuration below applies only to the 0xF030 read.
                if (idx == 0xF050)
                    return moduleList;

                // did we have content
                if (moduleList.Any(module => module != 0))
                    return moduleList;


                // Load slot configuration from eni
                var cfgMdp = LoadModuleListFromConfigTree(device, slave);
                if (cfgMdp == null)
                    return moduleList;

                // filter modules
                var assignedModuleList = cfgMdp.Slots.Where(s => s.IsModuleAssigned).ToList();
                // Stops the ENI slot list at the highest slot number that has an assigned module.
                // When nothing is assigned this is 0, and the loop only stops early if a slot
                // carries Nr 0.
                uint maxModuleNoWithContentFromCfg = assignedModuleList.Count > 0 ? assignedModuleList.Max(m => m.Nr) : 0;

                var modulesFromCfg = new List<uint>();     // list that will be returned

                // Slots without a module entry give 0, so positions stay aligned with the slot
                // order in the ENI.
                foreach (var slot in cfgMdp.Slots)
                {
                    if (slot.ModuleEntry == null)
                    {
                        modulesFromCfg.Add(0);
                        continue;
                    }
                    modulesFromCfg.Add(slot.ModuleEntry.ModuleIdent);

                    // The check comes after the add, so the slot holding the highest assigned
                    // module is still included.
                    if (slot.Nr == maxModuleNoWithContentFromCfg)
                        break;
                }

                return modulesFromCfg;
            }

            /// <summary>
            /// Creates a diff list
            /// </summary>
            /// <param name="slaveListCfg">Loading configuration</param>
            /// <param name="slaveListBus">Actual configuration</param>
            /// <returns>Returns the difflist</returns>
            private List<Item> CreateDiffList(IEnumerable<SlaveGroup> slaveListCfg, IEnumerable<SlaveGroup> slaveListBus)
            {
                var diffList = new List<Item>();

                foreach (var slaveGroupBus in slaveListBus)
                {
                    foreach (var slaveGroupCfg in slaveListCfg)
                    {
                        // Bus groups with no configured group of the same id are skipped without a
                        // row.
                        if (slaveGroupBus.GroupId == slaveGroupCfg.GroupId)
                        {
                            // Slaves are paired by their position inside a matching group, not by
                            // address. A slave present on only one side yields a row with empty
                            // fields on the other side and is marked different.
                            for (int m = 0; m < Math.Max(slaveGroupBus.Elems.Count, slaveGroupCfg.Elems.Count); m++)
                            {
                                // CFG Slave
                                string sNameCfg = "Unknown";
                                string sTypeCfgj = "";
                                string sRevCfg = "";
                                string sAliasCfg = "";

                                // BUS Slave
                                string sTypeBus = "";
                                string sRevBus = "";
                                string sAliasBus = "";

                                bool diff = true;


                                Slave slaveCfg = null;
                                Slave slaveBus = null;

                                if (slaveGroupCfg.Elems.Count > m)
                                {
                                    // Slave data from configuration
                                    sNameCfg = slaveGroupCfg.Elems[m].Name;
                                    sRevCfg = slaveGroupCfg.Elems[m].Rev;
                                    sAliasCfg = slaveGroupCfg.Elems[m].Alias;
                                    sTypeCfgj = slaveGroupCfg.Elems[m].Type;
                                    // slave object from configuration
                                    slaveCfg = slaveGroupCfg.Elems[m];

                                }

                                if (slaveGroupBus.Elems.Count > m)
                                {
                                    // Slave data from bus configuration
                                    sTypeBus = slaveGroupBus.Elems[m].Type;
                                    sRevBus = slaveGroupBus.Elems[m].Rev;
                                    sAliasBus = slaveGroupBus.Elems[m].Alias;

                                    // slave object from bus
                                    slaveBus = slaveGroupBus.Elems[m];

                                    // "Name" and "Type" matches?
                                    if (slaveGroupCfg.Elems.Count > m && slaveGroupBus.Elems[m].Type.Equals(slaveGroupCfg.Elems[m].Type))
                                    {
                                        diff = false; // types (name) matches
                                    }
                                }

                                diffList.Add(new Item
                                {
                                    Name = sNameCfg,
                                    CfgSlave = sTypeCfgj,
                                    CfgSlaveRev = sRevCfg,
                                    CfgSlaveAlias = sAliasCfg,
                                    BusSlave = sTypeBus,
                                    BusSlaveRev = sRevBus,
                                    BusSlaveAlias = sAliasBus,
                                    Different = diff
                                });

                                // Modules are compared only for a matching pair. In that case both
                                // slaveCfg and slaveBus are set, so CompareModuleList receives
                                // non-null slaves.
                                if (!diff) // compare also modules
                                    CompareModuleList(diffList, slaveCfg, slaveBus);

                            }
                            // Each bus group is paired with the first configured group that has
                            // the same id. Configured groups with no bus counterpart produce no
                            // rows.
                            break;
                        }
                    }
                }
                return diffList;
            }

            /// <summary>
            /// Compares the module list
            /// </summary>
            /// <param name="files">List where to append the diff</param>
            /// <param name="slaveCfg">Configuration EC slave</param>
            /// <param name="slaveBus">Hardware Ec slave</param>
            private void CompareModuleList(List<Item> files, Slave slaveCfg, Slave slaveBus)
            {
                // iterate all elements of the MM
                for (int m = 0; m < Math.Max(slaveBus.Modules.Count, slaveCfg.Modules.Count); m++)
                {
                    // CFG Slave
                    string nameCfg = "Unknown";
                    string typeCfg = "Unknown";
                    string typeBus = "Unknown";

                    bool diff = true;

                    if (slaveCfg.Modules.Count > m)
                    {
                        nameCfg = slaveCfg.Modules[m].Name;
                        typeCfg = slaveCfg.Modules[m].Type;
                    }

                    // "Unknown" doubles as the marker for "no configured module here". A
                    // configured module whose name is literally "Unknown" would therefore also
                    // take the bus module's name.
                    if (nameCfg.Equals("Unknown") && slaveBus.Modules.Count > m)
                    {
                        nameCfg = slaveBus.Modules[m].Name;
                    }

                    if (slaveBus.Modules.Count > m)
                    {
                        typeBus = slaveBus.Modules[m].Type;

                        // As with slaves, modules match on the Type string alone.
                        if (slaveCfg.Modules.Count > m && slaveBus.Modules[m].Type.Equals(slaveCfg.Modules[m].Type)) diff = false;
                    }


                    // Module rows leave both alias fields unset, so they stay null, while slave
                    // rows always carry strings.
                    files.Add(new Item
                    {
                        Name = nameCfg,
                        CfgSlave = typeCfg,
                        CfgSlaveRev = "-",
                        BusSlave = typeBus,
                        BusSlaveRev = "-",
                        Different = diff
                    });

                }

            }
        }
    }
}
