/*
 * Builds PROFINET submodule and module items under a bus component from GSDML submodule and module
 * descriptions, assigns their I/O start addresses, and creates, re-addresses and registers the S7
 * hardware variables for them. AddSubModules is the central path: it takes a cloned element
 * template from GetElementItemDataObjectFromTemplate, fills it from the GSDML submodule and
 * creates the item. It then either draws addresses from the passed address manager or lets the
 * device's address manager recalculate the owner. Variables are laid out by walking the input and
 * output data items with running byte offsets from the start addresses, and the Update methods
 * repeat that walk after addresses change. All state lives in the passed objects; the class itself
 * holds none.
 */
namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using External;
    using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;
    using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlManagement;
    using Pelnolia.S7System.Enumeration;
    using Pelnolia.S7System.S7Datatype.Base;
    using Pelnolia.S7System.S7Variable;
    using Pelnolia.S7System.S7VariableTable;
    using Pelnolia.VPSystem.VPManagement;
    using Pelnolia.VPSystem.VPManagement.Datamanagement;
    using Pelnolia.VPSystem.VPManagement.Datamanagement.Interface;
    using Pelnolia.VPSystem.VPObjects;
    using Pelnolia.VPSystem.VPObjects.Bus;
    using Pelnolia.VPSystem.VPObjects.VPComponents;
    using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
    using Pelnolia.VPSystem.VPObjects.VPData;
    using Pelnolia.VPSystem.VPObjects.VPElements;
    using Pelnolia.VPSystem.VPObjects.VPFactories;
    using Pelnolia.VPSystem.VPObjects.VPModuls;
    using Pelnolia.VPSystem.VPTypes.Enumeration;
    using Pelnolia.VPSystem.VPTypes.Extension;

    /// <summary>
    /// Provides methods to handle <see cref="IVPComponent"/>
    /// </summary>
    public static class VPProfinetHelper
    {
        #region Public methods

        /// <summary>
        /// Creates the subModule from <see cref="VPModuleItem"/>
        /// </summary>
        /// <param name="moduleItem">Indicates the <see cref="VPModuleItem"/></param>
        /// <param name="addressManager">Indicates the <see cref="IVPAddressManager"/></param>
        /// <param name="owner">Indicates the owner <see cref="VPBusComponent"/></param>
        public static void CreateDefaultSubModules(VPBusComponent owner, VPModuleItem moduleItem, IVPAddressManager addressManager)
        {
            // Item1 of each tuple is the child slot and Item2 the GSDML submodule. Entries are
            // added in list order, so unless the owner already holds element IO, the first entry
            // takes the first-submodule path in AddSubModules.
            foreach (Tuple<int, VPSubmoduleItemBase> defaultSubModule in moduleItem.DefaultSubModuleItems)
            {
                AddSubModules(defaultSubModule.Item2, defaultSubModule.Item1, addressManager, owner);
            }
        }

        /// <summary>
        /// Creates the subModule from <see cref="VPDeviceAccessPointSubModuleItem"/>
        /// </summary>
        /// <param name="deviceAccessPointItem">Indicates the <see cref="VPDeviceAccessPointItem"/></param>
        /// <param name="addressManager">Indicates the <see cref="IVPAddressManager"/></param>
        /// <param name="owner">Indicates the owner <see cref="VPBusComponent"/></param>
        public static void CreateDapSubModules(VPBusComponent owner, VPDeviceAccessPointItem deviceAccessPointItem, IVPAddressManager addressManager)
        {
            // Same as for modules, but ownerIsDevice is true, so every entry takes the
            // address-allocating path and is built from the standalone-submodule template.
            foreach (Tuple<int, VPSubmoduleItemBase> defaultSubModule in deviceAccessPointItem.DefaultSubModuleItems)
            {
                AddSubModules(defaultSubModule.Item2, defaultSubModule.Item1, addressManager, owner, true);
            }
        }

        /// <summary>
        /// Add subModules for module or standalone devices
        /// </summary>
        /// <param name="submoduleItem">Indicates the <see cref="VPSubmoduleItemBase"/></param>
        /// <param name="addressManager">Indicates the <see cref="IVPAddressManager"/></param>
        /// <param name="owner">Indicates the ower <see cref="VPBusComponent"/></param>
        /// <param name="childSlot">The child slot</param>
        /// <param name="ownerIsDevice">Indicates the owner is a device or not</param>
        /// <returns>Return the added <see cref="IVPElementIo"/></returns>
        public static VPProfinetGsdmlElementIo AddSubModules(VPSubmoduleItemBase submoduleItem, int childSlot, IVPAddressManager addressManager, VPBusComponent owner, bool ownerIsDevice = false)
        {
            // True only for the first element IO added under a module owner; a device owner never
            // counts as empty. It is computed before the new element is added to SubItems further
            // down.
            var hasNoSubmodules = !((VPItem)owner).SubItems.OfType<VPProfinetGsdmlElementIo>().Any() && !ownerIsDevice;
            var isDap = submoduleItem.Parent is VPDeviceAccessPointItem;
            // Addresses are handled for every submodule except the first non-DAP one of a module;
            // that one gets neither addresses nor variables here.
            bool handleAddresses = !hasNoSubmodules || isDap;

            // Selects the template Category, so standalone submodules under a device use a
            // different element template than submodules of a module.
            var type = "elementIO";
            if (ownerIsDevice)
            {
                type = "StandaloneSubmodule";
            }

            // Reads a cloned element template by class, base type, group and category, then fills
            // it from the GSDML submodule. RemoveSubmodulesFromCopy later filters sub-objects on
            // these same class, base type and group values.
            var elementItemData = GetElementItemDataObjectFromTemplate<IVPDataElement>(new VPDataAccessorReadArguments { Class = "element", Basetype = "elementGSDML", Group = "IO", Category = type }, VPAccessorDataContext.EVPDataSourceBaseContext.DefaultModifiable);
            elementItemData.Definitions.SetValue("bitSizeInput", "value", submoduleItem.InputIoDataBitSize);
            elementItemData.Definitions.SetValue("bitSizeOutput", "value", submoduleItem.OutputIoDataBitSize);
            elementItemData.Definitions.SetValue("byteSizeInput", "value", submoduleItem.InputIoDataLength);
            elementItemData.Definitions.SetValue("byteSizeOutput", "value", submoduleItem.OutputIoDataLength);
            elementItemData.Definitions.SetValue("IsDap", "value", isDap);
            elementItemData.Configurations.SetValue("childModulNo", "value", childSlot);
            // An empty or null GSDML name is stored as the literal nameEmpty.
            var name = string.IsNullOrEmpty(submoduleItem.ModulInfo.Name) ? "nameEmpty" : submoduleItem.ModulInfo.Name;
            elementItemData.Configurations.SetValue("name", "value", name);
            // Stored as 1 or 0 rather than as a bool.
            elementItemData.Definitions.SetValue("isDiagnosticAddress", "value", submoduleItem.IoData.IsDiagnosticAddress ? 1 : 0);

            // The data object is attached to the owner's data before the item is created from it.
            owner.ItemData.SubObjects.Add(elementItemData);

            var elementIo = (VPProfinetGsdmlElementIo)VPItemFactory.Instance.CreateItem(owner, elementItemData, owner.OwnerProject);
            // The GSDML submodule is assigned before SetParameterConfigToElement runs on the new
            // element.
            elementIo.GsdmlSubModule = submoduleItem;
            elementIo.SetParameterConfigToElement();

            // Addresses come from the passed address manager only when the owner already had
            // element IO or is a device. Each request asks for the next free start address of the
            // needed byte length, separately for read and write.
            if (!hasNoSubmodules)
            {
                if (!submoduleItem.IoData.IsDiagnosticAddress)
                {
                    if (submoduleItem.InputIoDataLength > 0)
                    {
                        elementIo.InputStartAdress = (int)addressManager.GetNextFreeStartAddress(EVPAccessType.Read, (uint)submoduleItem.InputIoDataLength);
                        // With input data the diagnostic address equals the input start address,
                        // e.g. a 4-byte input placed at 64 also gets diagnostic address 64.
                        elementIo.DiagnosticAddress = elementIo.InputStartAdress;
                    }

                    if (submoduleItem.OutputIoDataLength > 0)
                    {
                        elementIo.OutputStartAdress = (int)addressManager.GetNextFreeStartAddress(EVPAccessType.Write, (uint)submoduleItem.OutputIoDataLength);
                    }
                }
                else
                {
                    elementIo.DiagnosticAddress = (int)addressManager.GetNextFreeStartAddress(EVPAccessType.Read, 0); // Only DiagnosticAddress, no In or Output Address
                }
            }

            // Added only after its addresses are set, so later calls see this element when they
            // compute hasNoSubmodules.
            owner.SubItems.Add(elementIo);

            if (handleAddresses)
            {
                // For the first submodule, which on this path is a DAP, the owning device's
                // address manager recalculates the whole owner instead of appending. If the
                // owner's item owner is not an IVPDevice, nothing is calculated.
                if (hasNoSubmodules)
                {
                    (((VPItem)owner).ItemOwner as IVPDevice)?.AddressManager.CalcAddresses(owner);
                    // Slot 0 owners take the lower of their input and output start addresses as
                    // diagnostic address, and a missing direction counts as int.MaxValue. Input 20
                    // with output 8 gives 8; input 20 alone gives 20.
                    if (owner.SlotNumber == 0 && (owner.HasInput || owner.HasOutput))
                    {
                        owner.DiagnosticAddress = Math.Min(owner.HasInput ? owner.InputStartAddress : int.MaxValue, owner.HasOutput ? owner.OutputStartAddress : int.MaxValue);
                    }
                }
                else
                {
                    // Later submodules are appended to the already addressed owner through the
                    // passed address manager.
                    addressManager.AppendNewItem(owner, elementIo);
                }
            }

            // Variables need the start addresses set above, so they are only created on the
            // address-allocating path.
            if (!hasNoSubmodules)
            {
                InitializeVariablesForEleemnts(elementIo, submoduleItem, childSlot);
            }

            return elementIo;
        }

        /// <summary>
        /// Initializes variables for element
        /// </summary>
        /// <param name="submoduleIoElement">Indicates the <see cref="VPProfinetGsdmlElementIo"/></param>
        /// <param name="submoduleItem">Indicates the <see cref="VPSubmoduleItemBase"/></param>
        /// <param name="childSlot">The child slot</param>
        public static void InitializeVariablesForEleemnts(VPProfinetGsdmlElementIo submoduleIoElement, VPSubmoduleItemBase submoduleItem, int childSlot)
        {
            // Elements without variable support are left unchanged.
            var elemVariables = submoduleIoElement.ElemVariables;
            if (elemVariables == null)
            {
                return;
            }

            // An existing configuration is reused and extended. A new one gets its first group
            // named after the owner, the device and the element's child slot, with an empty device
            // name when the owner's owner is not an IVPDevice.
            var cfg = (S7VariablesConfiguration)elemVariables.VariablesConfiguration;
            if (cfg == null)
            {
                cfg = new S7VariablesConfiguration((VPElement)elemVariables);
                var group = cfg.VariableGroups.FirstOrDefault();
                if (group != null)
                {
                    group.Name = string.Format("{0} [Device: {1}, Slot: {2}]", submoduleIoElement.ItemOwner.Name, (submoduleIoElement.ItemOwner.ItemOwner as IVPDevice)?.Name, submoduleIoElement.ChildSlot);
                }

                elemVariables.VariablesConfiguration = cfg;
            }

            // Each direction keeps a running byte offset: each data item becomes a variable at the
            // current offset, which then grows by the item's length. Input start 20 with items of
            // 2 and 4 bytes gives variables at 20 and 22.
            var inputOffset = submoduleIoElement.InputStartAdress;
            var outputOffset = submoduleIoElement.OutputStartAdress;

            if (submoduleItem.HasInputIoData())
            {
                foreach (var dataItem in submoduleItem.IoData.InputSettings.DataItems)
                {
                    var variable = CreateHwVariable(VPS7HardwareOperandTypes.InputAddresses, dataItem, inputOffset, cfg, childSlot);
                    // All variables go into the first group.
                    cfg.VariableGroups[0].Variables.Add(variable);
                    inputOffset += dataItem.Length;
                }
            }

            if (submoduleItem.HasOutputIoData())
            {
                foreach (var dataItem in submoduleItem.IoData.OutputSettings.DataItems)
                {
                    var variable = CreateHwVariable(VPS7HardwareOperandTypes.OutputAddresses, dataItem, outputOffset, cfg, childSlot);
                    cfg.VariableGroups[0].Variables.Add(variable);
                    outputOffset += dataItem.Length;
                }
            }

            // With no variables, nothing is registered and notifications are not switched on.
            if (!cfg.VariableGroups[0].Variables.Any())
            {
                return;
            }

            // Registration uses the bus component owning the element together with the element
            // itself, and notifications are enabled only afterwards, once all variables are in
            // place.
            cfg.RegisterToS7Project((IVPBusComponent)submoduleIoElement.ItemOwner, submoduleIoElement);
            cfg.NotificationActive = true;
        }

        /// <summary>
        /// Initializes variables for components
        /// </summary>
        /// <param name="busComponent">Indicates the <see cref="ICmpIo"/></param>
        /// <param name="slotNo">The slot number</param>
        public static void InitializeVariablesForComponents(ICmpIo busComponent, int slotNo)
        {
            // Same layout as InitializeVariablesForEleemnts, but for the component's own
            // variables. Offsets start at the component's start addresses, data items come from
            // its main submodule's GSDML description, comments use slotNo, and the group keeps its
            // name.
            var elemVariables = busComponent.ElemVariables;
            if (elemVariables == null)
            {
                return;
            }

            var cfg = (S7VariablesConfiguration)elemVariables.VariablesConfiguration;
            if (cfg == null)
            {
                cfg = new S7VariablesConfiguration((VPElement)elemVariables);
                elemVariables.VariablesConfiguration = cfg;
            }

            var inputOffset = busComponent.InputStartAddress;
            var outputOffset = busComponent.OutputStartAddress;

            // The component must be an IVPProfinetGsdmlModule; without a main submodule or GSDML
            // submodule, no variables are added.
            var subModule = ((IVPProfinetGsdmlModule)busComponent).MainSubModule?.GsdmlSubModule;
            if (subModule != null)
            {
                if (subModule.HasInputIoData())
                {
                    foreach (var dataItem in subModule.IoData.InputSettings.DataItems)
                    {
                        var variable = CreateHwVariable(VPS7HardwareOperandTypes.InputAddresses, dataItem, inputOffset, cfg, slotNo);
                        cfg.VariableGroups[0].Variables.Add(variable);
                        inputOffset += dataItem.Length;
                    }
                }

                if (subModule.HasOutputIoData())
                {
                    foreach (var dataItem in subModule.IoData.OutputSettings.DataItems)
                    {
                        var variable = CreateHwVariable(VPS7HardwareOperandTypes.OutputAddresses, dataItem, outputOffset, cfg, slotNo);
                        cfg.VariableGroups[0].Variables.Add(variable);
                        outputOffset += dataItem.Length;
                    }
                }
            }

            // Unlike the element variant, missing groups or variables are checked null-safely
            // here.
            var variablesAvailable = cfg.VariableGroups?.FirstOrDefault()?.Variables?.Any() == true;
            if (!variablesAvailable)
            {
                return;
            }

            // Registered for the component alone, with no element.
            cfg.RegisterToS7Project(busComponent, null);
            cfg.NotificationActive = true;
        }

        /// <summary>
        /// Creates a hardware variable for the given io data item
        /// </summary>
        /// <param name="operandType">Indicates the <see cref="EVPS7VariableOperandType"/></param>
        /// <param name="ioDataSetting">Indicates the <see cref="VPIoDataItem"/></param>
        /// <param name="actualAddress">The actual address</param>
        /// <param name="cfg">The <see cref="S7VariablesConfiguration"/></param>
        /// <param name="childSlot">The child slot</param>
        /// <returns>Returns the created <see cref="VPS7HardwareVariable"/></returns>
        public static VPS7HardwareVariable CreateHwVariable(EVPS7VariableOperandType operandType, VPIoDataItem ioDataSetting, int actualAddress, S7VariablesConfiguration cfg, int childSlot)
        {
            // Both the data type and the hardware size string are derived from the item length in
            // bits, e.g. a 2-byte item is looked up with 16.
            var opPrefix = VPHardwareVariablesManager.GetOperandTypeAddressPrefix(operandType);
            var dataTypeDefenition = VPHardwareVariablesManager.GetS7DataTypeDefinition((uint)ioDataSetting.Length * 8);
            var dataTypeString = Enum.GetName(typeof(S7DataTypeBaseDefinition.EVPS7DataTypes), dataTypeDefenition);
            var s7HardwareString = VPHardwareVariablesManager.GetSimaticManagerDataTypeString((uint)ioDataSetting.Length * 8);
            // The device name is taken two owner levels above the configuration's owning element.
            // The comment repeats the Address text, followed by the item name and the slot.
            var comment = $"{opPrefix}{s7HardwareString} {actualAddress} - {ioDataSetting.Name} [Device: {cfg.OwnerElement.ItemOwner.ItemOwner.Name} Slot: {childSlot}]";

            // The name is built from the configuration, the size string and the address, so it
            // reflects the address at creation time.
            var name = VPHardwareVariablesManager.CreateStandardVariableName(cfg, s7HardwareString, actualAddress);

            // The data type cannot be edited but the variable can be removed; GroupName is copied
            // from the first group, where the callers add the variable.
            return new VPS7HardwareVariable
            {
                Owner = cfg,
                Name = name,
                DataTypeTag = dataTypeString,
                Address = $"{opPrefix}{s7HardwareString} {actualAddress}",
                Comment = comment,
                GroupName = cfg.VariableGroups[0].Name,
                OperandType = operandType,

                // S7 System
                IsDataTypeEditable = false,
                IsRemoveable = true
            };
        }

        /// <summary>
        /// Updates the variables for the element
        /// </summary>
        /// <param name="submoduleIoElement">Indicates the <see cref="IVPElementIo"/></param>
        public static void UpdateVariablesForElement(IVPElementIo submoduleIoElement)
        {
            // Re-addressing starts at the element's current start addresses; an element without
            // variables or configuration is skipped.
            var inputOffset = submoduleIoElement.InputStartAdress;
            var outputOffset = submoduleIoElement.OutputStartAdress;

            var group = ((S7VariablesConfiguration)submoduleIoElement.ElemVariables?.VariablesConfiguration)?.VariableGroups[0];
            if (group == null)
            {
                return;
            }

            UpdateVariableAddresses(group, inputOffset, outputOffset);
        }

        /// <summary>
        /// Readdresses the input and output variables of a group from the given start addresses.
        /// </summary>
        private static void UpdateVariableAddresses(S7VariableGroup<VPS7HardwareVariable> group, int inputOffset, int outputOffset)
        {
            // Only input and output variables are re-addressed, in their order within the group,
            // each direction with its own running offset. With input start 100 and output start
            // 50, variables of input 2 bytes, output 1 byte and input 4 bytes get 100, 50 and 102.
            var variables = group.Variables.Where(s => s.OperandType == VPS7HardwareOperandTypes.InputAddresses || s.OperandType == VPS7HardwareOperandTypes.OutputAddresses).ToList();
            if (variables.Any())
            {
                foreach (var variable in variables)
                {
                    var actualOffset = variable.OperandType == VPS7HardwareOperandTypes.InputAddresses ? inputOffset : outputOffset;
                    var opPrefix = VPHardwareVariablesManager.GetOperandTypeAddressPrefix(variable.OperandType);
                    // The size string comes from TotalSizeInByte in bits, so Address takes the
                    // same form CreateHwVariable gives. Only Address is rewritten; Name and
                    // Comment are left as created.
                    var s7HardwareString = VPHardwareVariablesManager.GetSimaticManagerDataTypeString((uint)(variable.TotalSizeInByte * 8));
                    variable.Address = $"{opPrefix}{s7HardwareString} {actualOffset}";
                    if (variable.OperandType == VPS7HardwareOperandTypes.InputAddresses)
                    {
                        inputOffset += (int)variable.TotalSizeInByte;
                    }
                    else
                    {
                        outputOffset += (int)variable.TotalSizeInByte;
                    }
                }
            }
        }

        /// <summary>
        /// Updates the variables for components
        /// </summary>
        /// <param name="component">Indicates the <see cref="IVPBusComponent"/></param>
        public static void UpdateVariablesForComponents(IVPBusComponent component)
        {
            // The main submodule element, if any, is re-addressed first from its own start
            // addresses.
            var mainSubModule = ((IVPProfinetGsdmlModule)component).MainSubModule;
            if (mainSubModule != null)
            {
                UpdateVariablesForElement(mainSubModule);
            }

            // Module-level variables sit on the component itself and follow its start addresses.
            var cmpIo = component as ICmpIo;
            // Components that are not ICmpIo or have no variable group are left as they are.
            var group = ((S7VariablesConfiguration)cmpIo?.ElemVariables?.VariablesConfiguration)?.VariableGroups?.FirstOrDefault();
            if (group == null)
            {
                return;
            }

            UpdateVariableAddresses(group, cmpIo.InputStartAddress, cmpIo.OutputStartAddress);
        }

        /// <summary>
        /// Reads the element from template data objects
        /// </summary>
        /// <typeparam name="T">Indicates the element</typeparam>
        /// <param name="itemDataReadArguments">Indicates the item</param>
        /// <param name="context">Indicates the context</param>
        /// <returns>Returns the <see cref="VPItemDataObject"/></returns>
        public static VPItemDataObject GetElementItemDataObjectFromTemplate<T>(VPDataAccessorReadArguments itemDataReadArguments,
            VPAccessorDataContext.EVPDataSourceBaseContext context) where T : IVPReadableObject
        {
            // Uses a one-time binding accessor on the default connector, with the requested data
            // source context.
            var dataManager = VPBindingManager.Instance.DataManagement;
            var accessor = dataManager.GetAccessor(VPBindingManager.Instance.DataManagement.DefaultConnector, VPAccessorDataContext.EVPBindingType.OneTime);
            accessor.Context = context;

            var templateId = Guid.Empty;
            // Only types carrying an Id can name a template, so any other T returns null before
            // any read.
            if (!typeof(IVPDataBaseInfo).IsAssignableFrom(typeof(T)))
            {
                return null;
            }

            // The callback keeps the Id of each item it receives, so with several items the last
            // one wins. Only an Id set by the time ReadData returns is used.
            accessor.ReadData<T>((item) =>
            {
                templateId = ((IVPDataBaseInfo)item).Id;
            }, itemDataReadArguments);

            // If no template Id was set, null is returned.
            if (templateId != Guid.Empty)
            {
                var item = VPItemDataObjectFactory.Instance.CreateDataObject(dataManager, accessor, templateId);

                // The template object and its sub-objects with status None are initialized before
                // cloning. The caller gets the clone, marked To_Create, not the template object.
                InitializeData(item);

                var clone = item.Clone();
                clone.Status = EVPItemStatus.To_Create;

                return clone;
            }

            return null;
        }

        /// <summary>
        /// Returns the next transfer region slot number for the <paramref name="cpuDevice"/> controller
        /// </summary>
        /// <param name="cpuDevice">controller</param>
        /// <returns>TR SlotNumber</returns>
        public static int GetNextTransferRegionSlotnumber(IVPCpuDevice cpuDevice)
        {
            // Transfer regions use slot numbers above 1000, and the lowest free one from 1001 is
            // returned. Used 1001, 1002 and 1004 give 1003; none used gives 1001.
            var usedSlots = cpuDevice.Components.Where(c => c.SlotNumber > 1000).Select(c => c.SlotNumber).ToList();
            var nextFreeSlot = 1001;
            while (usedSlots.Contains(nextFreeSlot))
            {
                nextFreeSlot++;
            }

            return nextFreeSlot;
        }

        /// <summary>
        /// Initializes the object and only those sub-objects whose status is None; a null object is
        /// ignored.
        /// </summary>
        private static void InitializeData(IVPItemDataObject data)
        {
            data?.Init();

            var relevantItems = data?.SubObjects.Where(x => x.Status == EVPItemStatus.None).ToList();
            if (relevantItems != null && relevantItems.Any())
            {
                relevantItems.ForEach(x => x.Init());
            }
        }

        /// <summary>
        /// Create the default modules by the given <paramref name="defaultModuleItems"/>.
        /// </summary>
        /// <param name="ownerDevice">The owner device</param>
        /// <param name="defaultModuleItems">The default module items</param>
        public static void CreateDefaultModules(IVPDevice ownerDevice, List<Tuple<int, VPModuleItem>> defaultModuleItems)
        {
            // Item1 is the slot number and Item2 the GSDML module; modules are added in list
            // order.
            foreach (var defaultModule in defaultModuleItems)
            {
                AddModule(ownerDevice, defaultModule.Item2, defaultModule.Item1);
            }
        }

        /// <summary>
        /// Adds module to the device
        /// </summary>
        /// <param name="ownerDevice">The <see cref="IVPDevice"/></param>
        /// <param name="defaultModule">The <see cref="VPModuleItem"/></param>
        /// <param name="slotNo">The slot number</param>
        private static void AddModule(IVPDevice ownerDevice, VPModuleItem defaultModule, int slotNo)
        {
            // Each module starts from a clone of the shared GSD module template, detached from any
            // owner item. It gets the GSDML module's id, order number, mandatory flag and ident
            // number as a string before the device adds it at slotNo.
            var moduleItemData = VPGsdmlFileManager.GsdModuleTemplate.Clone();
            moduleItemData.OwnerItem = null;
            moduleItemData.Definitions.SetValue("moduleId", "value", defaultModule.ModuleId);
            moduleItemData.Definitions.SetValue("orderNo", "value", defaultModule.ModulInfo.OrderNumber);
            moduleItemData.Definitions.SetValue("isMandatory", "value", defaultModule.IsMandatory);
            moduleItemData.Definitions.SetValue("productCode", "value", defaultModule.ModuleIdentNumberAsValue.ToString());
            ownerDevice.AddComponent(moduleItemData, slotNo, 0, true);
        }

        /// <summary>
        /// Removes the subModules from cpoied module or standalone module
        /// </summary>
        /// <param name="data">Indicates the <see cref="IVPItemDataObject"/></param>
        public static void RemoveSubmodulesFromCopy(IVPItemDataObject data)
        {
            // Only data marked as a copy, with ISCOPY equal to the string 1, is changed; other
            // data is left as is.
            if (data.Configurations.GetValue("ISCOPY", "value") == "1")
            {
                // Removes every element IO sub-object, matched by the same class, base type and
                // group AddSubModules uses for its template. ToList takes a snapshot so the
                // collection can be changed inside the loop.
                foreach (var item in data.SubObjects.Where(p => p.ItemClass.Value == "element" && p.ItemBaseType.Value == "elementGSDML" && p.ItemGroup.Value == "IO").ToList())
                {
                    data.SubObjects.Remove(item);
                }

                // The marker is reset and then removed, so a second call finds no ISCOPY of 1 and
                // does nothing.
                data.Configurations.SetValue("ISCOPY", "value", "0");
                data.Configurations.Remove("ISCOPY");

                data.Status = EVPItemStatus.To_CreateWithDependend;
            }
        }

        #endregion
    }
}
