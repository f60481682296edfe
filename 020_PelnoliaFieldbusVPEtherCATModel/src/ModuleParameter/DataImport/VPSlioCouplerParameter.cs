/*
 * Builds parameter models for a coupler and for its slot modules by joining the device's object
 * dictionary with parameter records read from a GSDML file. The coupler finds its GSDML file
 * through the file manager's cache by a fixed order number and keeps it in a static field shared
 * by every instance. Modules share one fixed file name held in a static dictionary. Both classes
 * turn each parameter record that has a default stream into one entry of ParameterGroups. Load
 * derives the init command from the first ParameterOdIndex entry; the coupler's Load also builds
 * its S7 parameter list and mapping itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using EcCore;
using EcEniEngine;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlManagement;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.ExternalDefinitions;
using Pelnolia.S7System.S7Configuration.Implementations;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.VPSystem.VPTypes.Extension;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.ModuleParameter.DataImport
{
    public class VPSlioCouplerParameter : VPParameterBase, IVPExternalDevice
    {
        /// <summary>
        /// Slave whose object dictionary and ENI data feed the parameters; it is also the target of
        /// the init command.
        /// </summary>
        private readonly EcSlave _slave;
        /// <summary>
        /// Static, so once a read succeeds every coupler instance reuses this file and
        /// LoadDevicesGsdmlFile returns at once.
        /// </summary>
        private static VPGsdmlFile _slioCouplerGsdmlFile = null;
        public const string SlioCouplerPnOrderNumber = "053-1PN00";
        public const string SlioCouplerEcnOrderNumber = "053-1EC";
        /// <summary>
        /// Stays null until Load succeeds.
        /// </summary>
        private VPParameterInitCommand _initCommand;
        public override Collection<Collection<IVPExternalParameterDefinition>> ParameterGroups { get; protected set; }
        public VPSlioCouplerParameter(EcSlave slave)
        {
            _slave = slave;
        }

        public IVPExternalDeviceDefinitionFile GsdFileObject
        {
            get
            {
                return _slioCouplerGsdmlFile;
            }
        }

        /// <summary>
        /// Written by LoadParameterInfoFromGsdmlFile for each record with a default stream, so it
        /// ends up holding the last such stream found.
        /// </summary>
        public byte[] HexParamer { get; set; }

        public Collection<IVPExternalParameterReferenceEntry> ExtUserPrmDataRefAngaben { get; set; }

        public Collection<IVPExternalParameterReferenceEntry> ParamDataRefernceEntries { get { return null; } }

        public IVPExternalDeviceDefinitionFile ExternalDeviceDefinitionFile
        {
            get
            {
                return _slioCouplerGsdmlFile;
            }
        }

        Collection<Collection<IVPExternalParameterDefinition>> IVPExternalDevice.ParameterGroups
        {
            get { return ParameterGroups; }
            set { ParameterGroups = value; }
        }

        protected override int DevicesVendorId
        {
            get { return 45054; }
        }

        public override VPParameterInitCommand ParameterInitCommand
        {
            get { return _initCommand; }
        }

        /// <summary>
        /// Returns false if LoadParameterData fails or if any parameter's default value is not 1, 2
        /// or 4 bytes long. In the second case _initCommand is already set and the mapping is
        /// already cleared.
        /// </summary>
        public override bool Load()
        {
            var result = LoadParameterData();
            //setup init command;
            if (result)
            {
                // ElementAt(0) throws when ParameterOdIndex is empty, so LoadParameterData must
                // have filled it for a successful result.
                _initCommand = new VPParameterInitCommand(_slave, ParameterOdIndex.ElementAt(0).Value);

                //manual load is necessary, because ownerslave is null, cause no datamodel was set
                var mapping = ParameterMapping as Dictionary<IVPS7Parameter, IEnumerable<IVPEthercatDeviceParameterInfo>>;
                var parameters = new List<IVPS7Parameter>();
                // Every S7 parameter built below is placed in the first parameter group.
                var param = ParameterConfiguration.ParameterGroups[0];

                // Clearing drops entries from an earlier Load, so each call rebuilds the mapping
                // from EsiParameter alone.
                mapping.Clear();
                foreach (var parameter in EsiParameter)
                {
                    var localParam = VPS7Parameter.CreateInstance(ParameterConfiguration.ParameterGroups[0]);
                    int minValue = 0;
                    uint maxValue = uint.MaxValue;

                    S7DataTypeBaseDefinition dataType = S7DataTypeBaseDefinition.DT_UDINT;
                    string defaultValue;
                    // The length of the default value decides the type. One byte gives
                    // DT_GSD_UNSIGNED8 with a maximum of 255, and two bytes give DT_UDINT with a
                    // maximum of 65535. Four bytes keep the initial DT_UDINT and uint.MaxValue.
                    switch (parameter.DefaultValue.Length)
                    {
                        case 1:
                            dataType = S7DataTypeBaseDefinition.DT_GSD_UNSIGNED8;
                            maxValue = 255;
                            defaultValue = parameter.DefaultValue[0].ToString();
                            break;
                        case 2:
                            dataType = S7DataTypeBaseDefinition.DT_UDINT;
                            maxValue = 65535;
                            // The two default bytes are joined by ByteHelper and shown as a
                            // decimal string.
                            var defaultValueShort = ByteHelper.Instance.MakeShort(parameter.DefaultValue[0], parameter.DefaultValue[1]);
                            defaultValue = defaultValueShort.ToString();
                            break;
                        case 4:
                            var defaultValueInt32 = ByteHelper.Instance.MakeInt32(parameter.DefaultValue[0], parameter.DefaultValue[1],
                                parameter.DefaultValue[2], parameter.DefaultValue[3]);
                            defaultValue = defaultValueInt32.ToString();
                            break;
                        default:
                            return false;
                    }

                    localParam.Caption = parameter.Name;
                    // When SubIndex is null, Identifier keeps whatever
                    // VPS7Parameter.CreateInstance gave it. Otherwise subindex 1 becomes
                    // Identifier 0.
                    if (parameter.SubIndex != null)
                        localParam.Identifier = Convert.ToInt32(parameter.SubIndex - 1);//because in our implementation subindex starts with 0 and not with 1
                    // Both the default and the current value start as the device default, with
                    // range 0 to maxValue and a byte length taken from the device parameter.
                    localParam.Value = new VPS7ParameterValue((System.Xml.Linq.XNode)null, null)
                    {
                        Owner = localParam,
                        ByteLenght = (int)parameter.ByteSize,
                        DefaultValueAsString = defaultValue,
                        DataType = dataType,
                        ValueAsString = defaultValue,
                        IsEditable = true,
                        MinValue = minValue,
                        MaxValue = maxValue,
                        EndBit = 7
                    };
                    localParam.Owner = param;
                    parameters.Add(localParam);
                    // Each S7 parameter maps to exactly one device parameter info.
                    mapping.Add(localParam, new Collection<IVPEthercatDeviceParameterInfo>() { parameter });
                }

                // Replaces the group's parameter collection with the list just built.
                param.Parameters = new Collection<IVPS7Parameter>(parameters);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads the first cache entry that has a sub item with the coupler order number. Returns
        /// false if no entry has one. If the read yields null, the static field stays null and the
        /// next call searches again.
        /// </summary>
        protected override bool LoadDevicesGsdmlFile()
        {
            if (_slioCouplerGsdmlFile != null) return true;

            foreach (var cacheEntry in VPGsdmlFileManager.Instance.CacheEntries)
            {
                var subItem = cacheEntry.SubCacheItems.OfType<VPGsdmlCacheItem>().FirstOrDefault(f => (f.OrderNumber == SlioCouplerPnOrderNumber));
                if (subItem != null)
                {
                    _slioCouplerGsdmlFile = VPGsdmlFileManager.Instance.ReadGsdmlFile(cacheEntry);

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Finds the access point by the coupler order number. Each default submodule record with a
        /// non-null default stream becomes one new group. ParameterGroups is only created when
        /// null, so repeated calls append further groups. The result is true once any group was
        /// added.
        /// </summary>
        protected override bool LoadParameterInfoFromGsdmlFile()
        {
            VPDeviceAccessPointItem apItem = _slioCouplerGsdmlFile.Devices.FirstOrDefault(moduleItem => moduleItem.ModulInfo.OrderNumber == SlioCouplerPnOrderNumber);
            if (apItem == null) return false;
            bool returnVlaue = false;

            if (ParameterGroups == null)
                ParameterGroups = new Collection<Collection<IVPExternalParameterDefinition>>();

            foreach (var submodule in apItem.DefaultSubModuleItems)
            {
                foreach (var parameterRecordDataItem in submodule.Item2.ParameterRecordDataItems)
                {
                    if (parameterRecordDataItem.DefaultParameterStream == null)
                        continue;

                    HexParamer = parameterRecordDataItem.DefaultParameterStream;
                    var tmpGroup = new Collection<IVPExternalParameterDefinition>();
                    // The group is a new collection filled from the record's parameters, not the
                    // record's own list.
                    parameterRecordDataItem.Parameters.ForEach(tmpGroup.Add);
                    ParameterGroups.Add(tmpGroup);
                    returnVlaue = true;
                }
            }

            return returnVlaue;
        }

        protected override Pelnolia.S7System.S7Configuration.Implementations.VPS7ParameterConfiguration LoadParameterConfiguration()
        {
            return new VPS7ParameterConfiguration(this);
        }

        /// <summary>
        /// Uses the object dictionary of the slave's first profile.
        /// </summary>
        protected override EcInfoOd LoadDevicesObjectDictionary()
        {
            return _slave.EniSlave.SlaveConfig.Information.Profiles[0].ObjectDictionary;
        }
    }

    /// <summary>
    /// Module counterpart of the coupler parameters: the GSDML module is matched by the slot
    /// module's type and the init command is placed per slot.
    /// </summary>
    public class VPSlioModuleParameter : VPParameterBase, IVPExternalDeviceModule
    {
        /// <summary>
        /// Supplies the slot number, the module type used as GSDML order number, and the object
        /// dictionary.
        /// </summary>
        private readonly EcConfigSlotModulePair _moduleDescription;
        private VPGsdmlFile _gsdmlFile;
        private VPParameterInitCommand _initCommand;

        /// <summary>
        /// Shared by all module instances and keyed by file name, so the GSDML file is looked up
        /// once per process.
        /// </summary>
        private static readonly Dictionary<string, VPGsdmlFile> GsdmlFiles = new Dictionary<string, VPGsdmlFile>();

        public override Collection<Collection<IVPExternalParameterDefinition>> ParameterGroups { get; protected set; }

        protected override int DevicesVendorId
        {
            get { return 45054; }
        }

        public override VPParameterInitCommand ParameterInitCommand
        {
            get { return _initCommand; }
        }

        public VPSlioModuleParameter(EcConfigSlotModulePair moduleDescription, EcSlave ownerSlave)
        {
            OwnerSlave = ownerSlave;
            _moduleDescription = moduleDescription;
        }

        public IVPExternalDeviceDefinitionFile GsdFileObject
        {
            get
            {
                return _gsdmlFile;
            }
        }

        Collection<Collection<IVPExternalParameterDefinition>> IVPExternalDeviceModule.ParameterGroups
        {
            get { return ParameterGroups; }
            set { ParameterGroups = value; }
        }

        public byte[] HexParamer { get; set; }

        public Collection<IVPExternalParameterReferenceEntry> ParamDataRefernceEntries { get { return null; } }

        public override bool Load()
        {
            var result = LoadParameterData();
            //setup init command;
            if (result)
            {
                // The index is the first entry of ParameterOdIndex plus UsedSlotNumber minus 1.
                // For example, a first index of 100 in slot 3 gives 102, and slot 1 uses the first
                // index itself.
                _initCommand = new VPParameterInitCommand(OwnerSlave, _moduleDescription, ParameterOdIndex.ElementAt(0).Value + _moduleDescription.UsedSlotNumber - 1);

                return true;
            }

            return false;
        }

        /// <summary>
        /// A file is cached only when the manager returns one, so a failed lookup is retried on the
        /// next call.
        /// </summary>
        protected override bool LoadDevicesGsdmlFile()
        {
            if (!GsdmlFiles.ContainsKey("GsdmlSlioCoupler.xml"))
            {
                _gsdmlFile = VPGsdmlFileManager.Instance.ExistsGsdmlFile("GsdmlSlioCoupler.xml", true, null);

                if (_gsdmlFile != null)
                    GsdmlFiles.Add("GsdmlSlioCoupler.xml", _gsdmlFile);
            }

            // Sets _gsdmlFile from the cache in both branches, so it is null exactly when no file
            // is cached.
            GsdmlFiles.TryGetValue("GsdmlSlioCoupler.xml", out _gsdmlFile);
            return _gsdmlFile != null;
        }

        protected override Pelnolia.S7System.S7Configuration.Implementations.VPS7ParameterConfiguration LoadParameterConfiguration()
        {
            return new VPS7ParameterConfiguration(this);
        }

        protected override EcInfoOd LoadDevicesObjectDictionary()
        {
            return _moduleDescription.Module.Profile.ObjectDictionary;
        }

        protected override bool LoadParameterInfoFromGsdmlFile()
        {
            // The module's Type string is compared with the GSDML order number; the first match is
            // used.
            VPModuleItem modItem = _gsdmlFile.Modules.FirstOrDefault(moduleItem => moduleItem.ModulInfo.OrderNumber == _moduleDescription.Module.Type);
            if (modItem == null) return false;

            bool returnVlaue = false;
            // As with the coupler, repeated calls append to existing groups rather than replacing
            // them.
            if (ParameterGroups == null)
                ParameterGroups = new Collection<Collection<IVPExternalParameterDefinition>>();

            foreach (var submodule in modItem.DefaultSubModuleItems)
            {
                foreach (var parameterRecordDataItem in submodule.Item2.ParameterRecordDataItems)
                {
                    if (parameterRecordDataItem.DefaultParameterStream == null)
                        continue;

                    HexParamer = parameterRecordDataItem.DefaultParameterStream;
                    var tmpGroup = new Collection<IVPExternalParameterDefinition>();
                    parameterRecordDataItem.Parameters.ForEach(tmpGroup.Add);
                    ParameterGroups.Add(tmpGroup);
                    returnVlaue = true;
                }
            }

            return returnVlaue;
        }
    }
}
