/*
 * Models a 200V coupler device that the item factory builds from catalog data and that decides
 * which 200V components may be added to it. The nested creator recognises the matching class,
 * category and type and sets the component filter. The constructor reads the periphery module
 * limit from the item definitions. TestAddItem chains the base test with category, I/O byte and
 * analog-module checks. Those checks take their limits from the first VPComponent200VCoupler in
 * Components and are skipped when there is none; a warning dialog is shown before any of them
 * refuses.
 */
using System;
using System.Collections.Generic;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.DialogFactory;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPManagement.Catalogmanagement.CatalogFilters;
using Pelnolia.VPSystem.VPObjects.VPModuls.VP200;
using System.Linq;

namespace Pelnolia.VPSystem.VPObjects.VPModuls
{
    public class VP200VCouplerDevice : VPDevice, IVPCoupler200Device
    {
        /// <summary>
        /// Hands a new nested creator to the shared item factory and returns whatever the factory
        /// reports for that registration.
        /// </summary>
        public static bool RegisterCreator()
        {
            return VPItemFactory.Instance.RegisterCreator(new VP200VCouplerDeviceCreator());
        }

        /// <summary>
        /// Created on the first enumeration of TreeItems while still null; the setter can replace
        /// it at any time.
        /// </summary>
        private VPCpuLocalComponents _localComponents;
        public VPCpuLocalComponents LocalComponents
        {
            get => _localComponents;
            set => _localComponents = value;
        }

        private class VP200VCouplerDeviceCreator : VPItemFactoryCreator
        {
            /// <summary>
            /// Builds a device only when class is "device", category "couplerDevice" and type
            /// "coupler200Device"; null data or any other combination yields null.
            /// </summary>
            public override VPItem Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            {
                if (data != null)
                {
                    if (data.ItemClass.Value == "device"
                        && data.ItemCategory.Value == "couplerDevice"
                        && data.ItemType.Value == "coupler200Device")
                    {
                        var cataItem = data.OwnerItem as VPManagement.Catalogmanagement.IVPCatalogItem;

                        var vp2VCoulper = new VP200VCouplerDevice(owner, data, ownerProject);
                        // The component filter becomes the owning catalog item's id when the data
                        // belongs to a catalog item with a non-empty id, otherwise the shared
                        // Filter200 id.
                        if (cataItem != null && cataItem.Id != Guid.Empty)
                        {
                            vp2VCoulper.ComponentFilter = new[] { cataItem.Id };
                        }
                        else
                        {
                            vp2VCoulper.ComponentFilter = new[] { VPCatalogItemFilterIds.Filter200 };
                        }

                        return vp2VCoulper;
                    }
                }
                return null;
            }
        }
        protected VP200VCouplerDevice(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
            // One component structure on a top-hat rail; the number of local modules comes from
            // the "maxNumberPeripheryModules" definition of the item data.
            HardwareStructur.CountOfComponentStructurs = 1;
            ComponentRackType = EVPDeviceRackType.TopHatRailDevice;
            CountOfLocalModuls = data.Definitions.GetValue<int>("maxNumberPeripheryModules", "value");

            var imagePath = "/Pelnolia.Icons;component/Basic/200V/CouplerDevice200V_16.png";
            ItemUI.ExpandedImageSource = imagePath;
            ItemUI.ImageSource = imagePath;
        }


        /// <summary>
        /// &amp;&amp; short-circuits left to right, so the I/O byte check and its warning dialog
        /// run only after the base test, the "component200V" category and the
        /// non-"componentCPMaster" base type all pass, and the analog check runs only after the
        /// byte check succeeds.
        /// </summary>
        public override bool TestAddItem(IVPItemDataObject data, int modulNumber, int rackNumber = 0)
        {
            return base.TestAddItem(data, modulNumber, rackNumber)
                && data.ItemCategory.Value == "component200V"
                && data.ItemBaseType.Value != "componentCPMaster"
                && IsInIoByteRange(data)
                && IsModuleAddable(data);
        }

        /// <summary>
        /// Sums the first-group parameter lengths of all I/O components in Components that have a
        /// parameter configuration and compares that sum with the coupler component's
        /// ParameterByteRange; lengths 10 and 8 against a range of 16 give 18 &gt; 16, a warning
        /// and true.
        /// </summary>
        protected override bool CheckIfMaxParameterBytesExceeded(VPComponents.VPComponent newCmp)
        {
            // Only I/O components carry parameter bytes; anything else does not exceed the limit.
            if (!(newCmp is VPComponentIo))
            {
                return false;
            }

            // Without a coupler component there is no limit to compare against, so the method
            // falls through to false.
            var device200VCoupler = Components.OfType<VPComponent200VCoupler>().FirstOrDefault();
            if (device200VCoupler != null)
            {
                var usedParByteRange = device200VCoupler.ParameterByteRange;

                if (Components.OfType<VPComponentIo>().ToList()
                        .Where(cmp => cmp.ElemParameter != null &&
                                      cmp.ElemParameter.ParameterConfiguration != null)
                        .Sum(componentIo => componentIo.ElemParameter.ParameterConfiguration.GetParameterLengthFirsGroup()) >
                    usedParByteRange)
                {
                    VPDialogProviderFactory.ShowSystemWarningDialog(new VPSystemException(this,
                        nameof(CheckIfMaxParameterBytesExceeded),
                        VPSystemLanguageManager.Instance.GetText(5000097, "@Überschreitungen der Parameter Byte Begrenzungen.")));
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds the new item's bit sizes, rounded up to whole bytes, to the input and output bytes
        /// already used by all bus components; each total must stay within the coupler's
        /// IoByteRange, and the check returns true when no coupler component exists.
        /// </summary>
        private bool IsInIoByteRange(IVPItemDataObject data)
        {
            var device200VCoupler = Components.OfType<VPComponent200VCoupler>().FirstOrDefault();
            if (device200VCoupler != null)
            {
                var usedSumInputBytes = Components.OfType<Bus.VPBusComponent>().Sum(busCmp => busCmp.ByteSizeInput);
                var usedSumOutputBytes = Components.OfType<Bus.VPBusComponent>().Sum(busCmp => busCmp.ByteSizeOutput);

                var newItemInputSize = data.Definitions.GetValue<int>("bitSizeInput", "value");

                // Rounding up: 12 bits give 12 / 8 = 1 with remainder 4, so 2 bytes, while 16 bits
                // give exactly 2.
                var convToByteNewItem = newItemInputSize / 8;
                if (newItemInputSize % 8 > 0)
                {
                    convToByteNewItem += 1;
                }

                var newItemOutputSize = data.Definitions.GetValue<int>("bitSizeOutput", "value");
                var convToByteOutNewItem = newItemOutputSize / 8;
                if (newItemOutputSize % 8 > 0)
                {
                    convToByteOutNewItem += 1;
                }

                // Inputs and outputs may each reach the range exactly: with 30 input bytes used, 2
                // new and a range of 32, 32 <= 32 passes.
                var condOgPerByteRanges = (usedSumInputBytes + convToByteNewItem <= device200VCoupler.IoByteRange) && (!(usedSumOutputBytes + convToByteOutNewItem > device200VCoupler.IoByteRange));
                if (!condOgPerByteRanges)
                {
                    VPDialogProviderFactory.ShowSystemWarningDialog(new VPSystemException(this,
                        nameof(IsInIoByteRange),
                        VPSystemLanguageManager.Instance.GetText(5000096, "@Exceeding the I/O byte boundaries.")));
                }
                return condOgPerByteRanges;
            }

            return true;
        }

        private bool IsModuleAddable(IVPItemDataObject data)
        {
            // An item counts as analog when its type is "componentAI", "componentAO" or
            // "componentAIO".
            Func<IVPItemDataObject, bool> checkAnalogModuleFunc = (itemDataObject) => (itemDataObject.ItemType.Value == "componentAI" ||
                            itemDataObject.ItemType.Value == "componentAO" ||
                            itemDataObject.ItemType.Value == "componentAIO");

            var ret = true;

            var device200VCoupler = Components.OfType<VPComponent200VCoupler>().FirstOrDefault();

            if (device200VCoupler != null)
            {
                if (checkAnalogModuleFunc.Invoke(data))
                {
                    // Strict comparison with the analog components already present: with
                    // MaxNumberAnalogModules 4 and four installed, 4 > 4 is false and the add is
                    // refused. Non-analog items skip this and stay allowed.
                    ret = device200VCoupler.MaxNumberAnalogModules >
                                    Components.Count(c => checkAnalogModuleFunc.Invoke(((IVPItem)c).ItemData));
                    if (!ret)
                    {
                        VPDialogProviderFactory.ShowSystemWarningDialog(new VPSystemException(this, nameof(IsModuleAddable), string.Format(VPSystemLanguageManager.Instance.GetText(5000098, "@Maxmimun number of analog modules ({0}) already added to this device."), 16)));
                    }
                }
            }

            return ret;
        }


        /// <summary>
        /// Returns the base command list, and on each read sets the icon of the
        /// "busPropertiesSlave" command when one is present, changing that command object itself.
        /// </summary>
        public override IVPCommands Commands
        {
            get
            {
                var baseCmds = base.Commands;
                if (baseCmds.Any())
                {
                    var parameterCmd =
                        baseCmds.FirstOrDefault(c => c.Parameter == "busPropertiesSlave");
                    if (parameterCmd != null)
                    {
                        parameterCmd.Title.ImagePath = "/Pelnolia.Icons;component/Basic/DpConfiguration_16.png";
                    }

                }


                return baseCmds;
            }
        }

        private uint _propChangedCount = 0;
        /// <summary>
        /// Writes each property change, with a running count and the add-to-project state, to the
        /// debug output before passing it on to the base.
        /// </summary>
        public override void OnPropertyChanged(string propertyName)
        {
            var test = IsStateOnAddToProject;
            VPDebugProvider.WriteLine($"Device Property Change: { ++_propChangedCount } -- {propertyName} , IsStateOnAddToProject: {IsStateOnAddToProject}");
            base.OnPropertyChanged(propertyName);
        }

        public override VPComponent AddComponent(IVPItemDataObject data, int modulNumber, int rackNumber = 0, bool automaticImComplete = true)
        {
            return base.AddComponent(data, modulNumber, rackNumber, automaticImComplete);
        }

        public override bool RemoveComponent(VPComponents.VPComponent component, bool automaticImComplete = true, bool withQuestion = true)
        {
            return base.RemoveComponent(component, automaticImComplete, withQuestion);
        }

        /// <summary>
        /// Yields the commands placed in the tree first, then the item tree of the local
        /// components, creating that container on first use with this device as its owner.
        /// </summary>
        public override IEnumerable<object> TreeItems
        {
            get
            {
                foreach (var command in Commands)
                {
                    if (command.UiPlacement.IsTree)
                        yield return command;
                }

                if (_localComponents == null)
                {
                    _localComponents = new VPCpuLocalComponents(this) { OwnerDevice = this};
                }

                yield return _localComponents.ItemUI.ItemTree;
            }
        }
    }
}
