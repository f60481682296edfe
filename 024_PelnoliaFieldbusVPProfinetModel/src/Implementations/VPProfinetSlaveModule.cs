using System.Collections.Generic;
using System.Linq;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;
using Pelnolia.S7System.S7Variable;
using Pelnolia.S7System.S7VariableTable;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations
{
    /// <summary>
    /// Implementation of an Profinet slave module. Provides common element functionality
    /// for all modules.
    /// </summary>
    internal class VPProfinetSlaveModule : IVPPnDeviceModule, IVPProfinetSlaveModule
    {
        private string _orderNumber;
        private int _slot;

        /// <summary>
        /// Gets or sets the GSDML file.
        /// </summary>
        /// <value>
        /// The GSDML file.
        /// </value>
        public VPGsdmlFile GsdmlFile { get; set; }

        /// <summary>
        /// Gets or sets the module item.
        /// </summary>
        /// <value>
        /// The module item.
        /// </value>
        public VPModuleItem ModuleItem { get; set; }

        /// <summary>
        /// Gets or sets the component.
        /// </summary>
        /// <value>
        /// The component.
        /// </value>
        public IVPComponent Component { get; set; }

        /// <summary>
        /// get or sets the owner profinet device
        /// </summary>
        public IVPPnDevice OwnerPnDevice { get; set; }

        /// <summary>
        /// Gets all submodules of the component.
        /// </summary>
        /// <value>
        /// All submodules.
        /// </value>
        public List<IVPPnDeviceSubmodule> SubModules => Component.SubItems.OfType<IVPPnDeviceSubmodule>().OrderBy(m => m.ChildSlot).ToList();

        /// <summary>
        /// Gets a value indicating whether [submodules set].
        /// </summary>
        /// <value>
        /// <c>true</c> if [submodules set]; otherwise, <c>false</c>.
        /// </value>
        public bool SubmodulesSet => SubModules.Any();

        /// <summary>
        /// Gets the main submodule. if there is only one option return it, if there is more than one option
        /// return the module with lowest number
        /// </summary>
        /// <value>
        /// The main submodule.
        /// </value>
        public IVPPnDeviceSubmodule MainSubmodule
        {
            get
            {
                if (SubModules?.OfType<IVPPnDeviceSubmodule>().Any() == true)
                {
                    // Picks the submodule with the lowest ChildSlot; SubModules is rebuilt and
                    // re-sorted on every access, so each call repeats the query.
                    return SubModules.OfType<IVPPnDeviceSubmodule>().FirstOrDefault(m => m.ChildSlot == SubModules.OfType<IVPPnDeviceSubmodule>().Min(r => r.ChildSlot));
                }
                // This is reached only when the list is empty, so FirstOrDefault returns null.
                return SubModules?.FirstOrDefault(m => m.ChildSlot == SubModules.Min(r => r.ChildSlot));
            }
        }

        /// <summary>
        /// Gets or sets the order number.
        /// </summary>
        /// <value>
        /// The order number.
        /// </value>
        public string OrderNumber
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the slot.
        /// </summary>
        /// <value>
        /// The slot.
        /// </value>
        public int Slot
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the type of the io.
        /// </summary>
        /// <value>
        /// The type of the io.
        /// </value>
        public EVPPnDeviceModuleIoTypes IoType
        {
            // The type is derived from the main submodule's byte sizes, so the setter is ignored;
            // for example 4 input bytes and 0 output bytes gives InputModule.
            get
            {
                if (MainSubmodule != null)
                {
                    if (MainSubmodule.ByteSizeInput > 0 && MainSubmodule.ByteSizeOutput > 0)
                    {
                        return EVPPnDeviceModuleIoTypes.InOutputModule;
                    }
                    if (MainSubmodule.ByteSizeInput > 0)
                    {
                        return EVPPnDeviceModuleIoTypes.InputModule;
                    }
                    if (MainSubmodule.ByteSizeOutput > 0)
                    {
                        return EVPPnDeviceModuleIoTypes.OutputModule;
                    }
                }
                // A missing main submodule and zero sizes in both directions both give
                // NoDataModule.
                return EVPPnDeviceModuleIoTypes.NoDataModule;
            }
            set { }
        }

        /// <summary>
        /// Gets the input length in bytes.
        /// </summary>
        /// <value>
        /// The length of the io.
        /// </value>
        public ushort IoLengthInput
        {
            get
            {
                if (MainSubmodule != null)
                {
                    // The cast keeps only the low 16 bits of a larger byte size.
                    return (ushort)MainSubmodule.ByteSizeInput;
                }
                return 0;
            }
        }

        /// <summary>
        /// Gets the output length in bytes.
        /// </summary>
        public ushort IoLengthOutput
        {
            get
            {
                if (MainSubmodule != null)
                {
                    return (ushort)MainSubmodule.ByteSizeOutput;
                }
                return 0;
            }
        }

        /// <summary>
        /// Gets the start address of the input data.
        /// </summary>
        /// <value>
        /// The io start address.
        /// </value>
        public int IoStartAddressInput
        {
            get
            {
                if (MainSubmodule != null)
                {
                    return MainSubmodule.InputStartAdress;
                }
                return 0;
            }
        }

        /// <summary>
        /// Gets the start address of the output data.
        /// </summary>
        public int IoStartAddressOutput
        {
            get
            {
                if (MainSubmodule != null)
                {
                    return MainSubmodule.OutputStartAdress;
                }
                return 0;
            }
        }

        /// <summary>
        /// Gets the diagnostic address.
        /// </summary>
        /// <value>
        /// The diagnostic addresses.
        /// </value>
        public int DiagnosticAddress
        {
            get
            {
                if (MainSubmodule != null)
                {
                    return MainSubmodule.DiagnosticAddress;
                }
                return 0;
            }
        }

        public byte TpaNumber
        {
            get
            {
                // Only bus components carry a TPA number; for any other component the getter
                // returns 0 and the setter does nothing.
                if (Component is IVPBusComponent)
                {
                    return ((IVPBusComponent)Component).TpaNumber;
                }
                return 0;
            }
            set
            {
                if (Component is IVPBusComponent)
                {
                    ((IVPBusComponent)Component).TpaNumber = value;
                }
            }
        }

        /// <summary>
        /// Determines whether [has diagnostic addresses].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [has diagnostic addresses]; otherwise, <c>false</c>.
        /// </returns>
        public bool HasDiagnosticAddress()
        {
            // Address 0 is treated as "no diagnostic address", which also covers the case with no
            // main submodule.
            return DiagnosticAddress != 0;
        }

        /// <summary>
        /// Gets an array of all io image addresses of the module.
        /// </summary>
        /// <value>
        /// The io image addresses.
        /// </value>
        public List<IVPPnDeviceModuleIoImageSetting> IoImageSettings { get; set; }

        public VPProfinetSlaveModule(IVPComponent component, VPModuleItem moduleItem)
        {
            Component = component;
            ModuleItem = moduleItem;
            // Component must be non-null here; a null component throws at this line.
            OrderNumber = Component.ModulOrderInfo;
        }

        internal void Initialize()
        {
            // This check comes before the image settings loop, which reads Component through
            // IoType.
            if (Component == null)
            {
                return;
            }

            if (SubmodulesSet == false)
            {
                // A component that is not a VPBusComponent gives null, so the check below
                // bails out.
                VPBusComponent component = Component as VPBusComponent;
                IVPDevice ownerDevice = Component.ItemOwner as IVPDevice;
                if (component == null || ownerDevice?.AddressManager == null)
                {
                    return;
                }
                // Default submodules are created only when none exist yet, so calling this again
                // does not add duplicates.
                VPProfinetHelper.CreateDefaultSubModules(component, ModuleItem,
                    ownerDevice.AddressManager);
            }

            foreach (var submodule in ModuleItem.DefaultSubModuleItems)
            {
                // IoType is read after submodules may have been created above, so a first
                // initialization sees the final main submodule.
                if (IoType == EVPPnDeviceModuleIoTypes.InOutputModule)
                {
                    // The list is recreated for each default submodule, so only the last one's
                    // settings remain.
                    IoImageSettings = new List<IVPPnDeviceModuleIoImageSetting>();
                    if (submodule.Item2.HasInputIoData())
                    {
                        // Input entries are added before output entries, one setting per data
                        // item.
                        var inputImageSettings = submodule.Item2.IoData.InputSettings.DataItems.Select(dataItem => new VPPnDeviceModuleIoImageSetting { ImageType = EVPPnDeviceModuleIoImageTypes.Input, GsdmlDataItem = dataItem });
                        IoImageSettings.AddRange(inputImageSettings);
                    }

                    if (submodule.Item2.HasOutputIoData())
                    {
                        var outputImageSettings = submodule.Item2.IoData.OutputSettings.DataItems.Select(dataItem => new VPPnDeviceModuleIoImageSetting { ImageType = EVPPnDeviceModuleIoImageTypes.Output, GsdmlDataItem = dataItem });
                        IoImageSettings.AddRange(outputImageSettings);
                    }
                }

            }

            // This runs after submodule creation so the variable config sees the final submodule
            // set.
            SetVariablesConfigToComponent();
        }

        private void SetVariablesConfigToComponent()
        {
            var variablesElement = Component.Elements.FirstOrDefault(e => e is VPElementVariables) as VPElementVariables;
            if (variablesElement != null)
            {
                //Get first Variable GroupTable
                var varsConfig = variablesElement.VariablesConfiguration as S7VariablesConfiguration;
                // Only the first variable group and the first default submodule are used.
                if (varsConfig != null && varsConfig.VariableGroups.Count > 0 && ModuleItem.DefaultSubModuleItems.Count > 0)
                {
                    var varTable = varsConfig.VariableGroups[0];

                    var defaultSubmundule = ModuleItem.DefaultSubModuleItems[0];

                    // The count is the number of input data items plus output data items; for
                    // example 2 inputs and 1 output give 3.
                    int inputOutputCount = 0;

                    if (defaultSubmundule.Item2.IoData.InputSettings?.DataItems != null)
                    {
                        inputOutputCount += defaultSubmundule.Item2.IoData.InputSettings.DataItems.Count;
                    }

                    if (defaultSubmundule.Item2.IoData.OutputSettings?.DataItems != null)
                    {
                        inputOutputCount += defaultSubmundule.Item2.IoData.OutputSettings.DataItems.Count;
                    }

                    int variablesCount = varTable.Variables.Count;

                }
            }
        }

    }
}
