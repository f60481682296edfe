/*
 * Keeps the input and output address images of one CPU device and assigns, validates, moves and
 * removes the start and diagnostic addresses of bus components and their elements. Setting
 * CpuDevice runs Initialize, which reads area sizes and process-image parameters from the first
 * CPU, registers with the project's variables mediator and replaces both images with fresh ones,
 * so it must happen before any address work. Callers then fill the images through CalcAddresses,
 * InitProcessImages or AppendNewItem, check candidate addresses with the Validate and Check
 * methods, and move items with ApplyAddress or ApplyNewAddress, which remove, rewrite and
 * re-append the item. Most changes raise AddressChange, and component moves broadcast the affected
 * variables to the mediator, whose answer lands in DoVariablesOverlapWithProjectVariables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Configuration.Data;
using Pelnolia.S7System.S7Configuration.Language;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Extension;

namespace Pelnolia.S7System.S7Configuration.Implementations
{
    /// <summary>
    /// Serves both as address manager for the two images and as a mediator participant; in the
    /// participant role it only sends commands and records status results, and it ignores received
    /// commands.
    /// </summary>
    public class VPAdressManager : VPObject, IVPAddressManager, IVPVariablesAddressMediatorParticipant
    {
        #region Constructors and Destructors

        /// <summary>
        /// The images built here have no owner, access type or end address; they only serve until
        /// Initialize replaces both once a CPU component is found.
        /// </summary>
        public VPAdressManager()
        {
            InputAdressImage = new VPAdressImage();
            OutputAdressImage = new VPAdressImage();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Reset to false by the public CheckStartAddress and by component moves without S7
        /// variables, and set from the mediator's result in UpdateStatus; read it right after a
        /// move to learn whether the component's variables clash with project variables.
        /// </summary>
        public bool DoVariablesOverlapWithProjectVariables { get; set; }

        public IVPVariablesAddressMediator VariablesAddressMediator { get; set; }

        /// <summary>
        /// Every assignment re-runs Initialize, which throws away both current images with all
        /// their entries, so existing addresses have to be appended again afterwards, for example
        /// through InitProcessImages.
        /// </summary>
        public IVPCpuDevice CpuDevice
        {
            get
            {
                return _cpuDevice;
            }
            set
            {
                _cpuDevice = value;
                this.Initialize();
            }
        }

        public ICmpCpu CpuComponent { get; private set; }

        /// <summary>
        /// Read live from the CPU parameter found in Initialize, so edits to that parameter show at
        /// once; 0 when no parameter was found or Initialize has not run.
        /// </summary>
        public int PAASize => this._paramPAA?.Value.ValueAsInt ?? 0;

        public int PAESize => this._paramPAE?.Value.ValueAsInt ?? 0;

        public uint InputAddressArea { get; set; }

        public uint OutputAddressArea { get; set; }

        /// <summary>
        /// Inclusive upper bound used by AddressInsideRange: an input area of 1024 gives 1023 as
        /// the highest usable address.
        /// </summary>
        public uint MaxInputAddressValue => InputAddressArea - 1;

        public uint MaxOutputAddressValue => OutputAddressArea - 1;

        public VPAdressImage InputAdressImage { get; set; }

        public VPAdressImage OutputAdressImage { get; set; }

        public IVPLanguageManager LanguageManager => VPS7SystemConfigurationLanguageManager.Instance;
        #endregion
        #region Constants and Fields

        /// <summary>
        /// Start point for onboard peripheral addresses in GetStartAddress; the value 2000 applies
        /// only until Initialize sets it to the last input address.
        /// </summary>
        private int _startImdiagnosticaddress = 2000;

        /// <summary>
        /// Slot number of the first 300V component, so a component in this slot gets offset 0 in
        /// both 300V start-address formulas.
        /// </summary>
        private const int FirstSlot300VComponent = 4;
        private IVPCpuDevice _cpuDevice;

        /// <summary>
        ///     stores the parameter of CPU for Pae calculation
        /// </summary>
        private VPS7Parameter _paramPAE;

        /// <summary>
        ///     stores the parameter of CPU for Paa calculation
        /// </summary>
        private VPS7Parameter _paramPAA;

        #endregion

        #region Public Events

        /// <summary>
        /// Raised for appends, removals and address moves; inner steps often pass fireEvents false
        /// so that one summary event is raised per operation.
        /// </summary>
        public event VPChangeDelegate AddressChange;

        #endregion
        #region Methods
        /// <summary>
        /// Initialize the class
        /// </summary>
        private void Initialize()
        {
            // Only the first PLC of the device is used; without one the method stops, and the
            // images, area sizes and process-image parameters keep their earlier values.
            CpuComponent = CpuDevice?.Plcs?.FirstOrDefault();

            if (CpuComponent == null)
            {
                return;
            }

            // init for mediator
            if (CpuComponent.S7CodeProject is IVPS7Project s7Project)
            {
                // Registers this manager with the project's mediator so later variable checks can
                // be broadcast; a null mediator only logs an error.
                InitializeMediatorParticipant(s7Project.VariablesAddressMediator);
            }

            if (CpuComponent.TechnicalParameters != null)
            {
                // The area sizes decide the image ends and the Max address values; without
                // technical parameters they keep their earlier values, which is 0 before the first
                // successful run.
                InputAddressArea = CpuComponent.TechnicalParameters.InputAddressArea;
                OutputAddressArea = CpuComponent.TechnicalParameters.OutputAddressArea;

                if (CpuComponent.S7HardwareConfigurationProject != null)
                {
                    if (CpuComponent.S7HardwareConfigurationProject.GetParameter(0, 7, 2) is VPS7Parameter
                        param)
                    {
                        // Caps this parameter's MaxValue at NumberMerker minus one, so 256 gives
                        // 255.
                        param.Value.MaxValue = CpuComponent.TechnicalParameters.NumberMerker - 1;
                    }

                    // init for pae paa
                    this._paramPAE = CpuComponent.S7HardwareConfigurationProject.GetParameter(7, 1, 3) as VPS7Parameter;

                    if (this._paramPAE != null)
                    {
                        // Caps the parameters later read by PAESize and PAASize at the CPU's
                        // maximum process image sizes; a missing parameter leaves its size at 0.
                        this._paramPAE.Value.MaxValue = CpuComponent.TechnicalParameters.MaxInputProcessImage;
                    }

                    this._paramPAA = CpuComponent.S7HardwareConfigurationProject.GetParameter(7, 1, 4) as VPS7Parameter;

                    if (this._paramPAA != null)
                    {
                        this._paramPAA.Value.MaxValue = CpuComponent.TechnicalParameters.MaxOutputProcessImage;
                    }
                }
            }

            if (CpuComponent.ObParameters == null)
            {
                // OB parameters are loaded only when absent, so a CPU that already has them keeps
                // its values across repeated Initialize calls.
                CpuComponent.ObParameters = VPCpuParameterFactory.LoadObParameterDefinition(CpuComponent);
            }

            // An input area of 1024 makes 1023 the start for onboard peripheral addresses in
            // GetStartAddress.
            this._startImdiagnosticaddress = (int)InputAddressArea - 1;
            // Fresh images replace the old ones, which drops all existing entries; only the input
            // image gets a diagnostic start, placed right after its last address.
            InputAdressImage = new VPAdressImage
            {
                OwnerAdressManager = this,
                AdressImageType = EVPAccessType.InputAccess,
                StartAdress = 0,
                EndAdress = InputAddressArea,
                StartDiagnosticaddress = InputAddressArea
            };

            OutputAdressImage = new VPAdressImage
            {
                OwnerAdressManager = this,
                AdressImageType = EVPAccessType.OutputAccess,
                StartAdress = 0,
                EndAdress = OutputAddressArea,
            };
        }


        /// <summary>
        /// Places an IO element at the first free range of each image it needs: with 4 input bytes
        /// it asks the input image for a free 4-byte range, writes that start to the element and
        /// appends it. No AddressChange event is raised here. Null returns false, every other
        /// element true.
        /// </summary>
        public bool CalcAddresses(IVPElementIo newElementIo)
        {
            if (newElementIo is null)
            {
                return false;
            }

            if (newElementIo.ByteSizeInput > 0)
            {
                SetNewAddressForElementIO(
                    newElementIo,
                    EVPAccessType.InputAccess,
                    GetNextFreeStartAddress(
                        EVPAccessType.InputAccess,
                        (uint)newElementIo.ByteSizeInput));
                // The element's owner is passed as bus component; when the owner is not one, the
                // as-cast hands null to the image.
                InputAdressImage.AppendNewComponent(
                    newElementIo.ItemOwner as IVPBusComponent, newElementIo);
            }

            if (newElementIo.ByteSizeOutput > 0)
            {
                SetNewAddressForElementIO(
                    newElementIo,
                    EVPAccessType.OutputAccess,
                    GetNextFreeStartAddress(
                        EVPAccessType.OutputAccess,
                        (uint)newElementIo.ByteSizeOutput));
                OutputAdressImage.AppendNewComponent(
                    newElementIo.ItemOwner as IVPBusComponent, newElementIo);
            }

            return true;
        }

        /// <summary>
        /// Adds a bus component at its computed start addresses and raises one Added event; EM
        /// components without addresses are accepted unchanged, and null returns false.
        /// </summary>
        public bool CalcAddresses(IVPBusComponent newComponent)
        {
            if (newComponent is null)
            {
                return false;
            }

            if (newComponent is IVPComponentEm comp && comp.HasAddresses == false)
            {
                return true;
            }

            if (newComponent.HasOutput)
            {
                // The output entry is appended first, starting at the address from
                // GetStartAddressOutput.
                OutputAdressImage.AppendNewComponentAndCalcAdress(
                    GetStartAddressOutput(newComponent), newComponent, false);
            }

            // Components that carry only a diagnostic address also get an input entry.
            if (newComponent.HasInput || newComponent.IsDiagnosticAddress)
            {
                InputAdressImage.AppendNewComponentAndCalcAdress(
                    GetStartAddressInput(newComponent), newComponent, false);
            }

            // Components with neither input nor output are still appended to the input image so
            // they keep an entry.
            if (!newComponent.HasInput && !newComponent.HasOutput)
            {
                InputAdressImage.AppendNewComponent(newComponent, false);
            }

            OnAddressChange(EVPEventType.Added, newComponent, VPAddressChangeEventArgs.EVPItemType.BusComponent);
            return true;
        }

        /// <summary>
        /// Onboard CS components keep their own output start. Others start from GetStartAddress,
        /// and analog ones are then moved to the PAA boundary when their whole range still fits
        /// into the output area.
        /// </summary>
        private int GetStartAddressOutput(IVPBusComponent component)
        {
            if (component.BusComponentType == EVPBusComponentType.OnboardCS)
            {
                return component.OutputStartAddress;
            }

            var startAddress = GetStartAddress(component);

            // if = analog component, set to declared PAA if possible
            if (component.IsAnalogComponent)
            {
                // The condition tests startAddress plus PAASize: with start 0 and PAASize 0 the
                // CPU's maximum output process image is taken, otherwise PAASize. Example: PAASize
                // 128 and 4 output bytes give end 131; if the output area is at least 131, the
                // start becomes 128.
                var maxSize = (int)(startAddress + PAASize != 0
                                  ? (uint)PAASize
                                  : CpuComponent.TechnicalParameters.MaxOutputProcessImage);

                // if the end address of the component is within the output address area
                var endAddress = maxSize + component.ByteSizeOutput - 1;
                if (endAddress
                    <= CpuComponent.TechnicalParameters.OutputAddressArea)
                {
                    startAddress = maxSize;
                }
            }

            // else calculation with addressarea

            return startAddress;
        }

        /// <summary>
        /// Mirrors GetStartAddressOutput for inputs: onboard CS components keep their input start,
        /// analog ones move to the PAE boundary when their range fits into the input area.
        /// </summary>
        private int GetStartAddressInput(IVPBusComponent component)
        {
            if (component.BusComponentType == EVPBusComponentType.OnboardCS)
            {
                return component.InputStartAddress;
            }

            var startAddress = GetStartAddress(component);
            // if = analog component, set to declared PAE if possible
            if (component.IsAnalogComponent)
            {
                // Same choice as for outputs with PAESize: PAESize 0 and start 0 fall back to
                // MaxInputProcessImage, e.g. 256 with 2 input bytes gives end 257, kept only when
                // the input area is at least 257.
                var maxSize = (int)(startAddress + PAESize != 0
                                  ? (uint)PAESize
                                  : CpuComponent.TechnicalParameters.MaxInputProcessImage);

                // if the end address of the component is within the input address area
                var endAddress = maxSize + component.ByteSizeInput - 1;
                if (endAddress <= CpuComponent.TechnicalParameters.InputAddressArea)
                {
                    startAddress = maxSize;
                }
            }

            // else calculation with addressarea
            return startAddress;
        }

        /// <summary>
        /// Gives the base start before any analog adjustment: slot-based values for 300V components
        /// on the CPU bus, the stored onboard peripheral start, or 0 otherwise. A 300V component
        /// that is neither digital nor analog falls through to the later checks.
        /// </summary>
        private int GetStartAddress(IVPBusComponent component)
        {
            if (component.BusType == EVPBusType.CPU
                && component.ItemData.ItemCategory.Value == "component300V")
            {
                if (component.IsDigitalComponent)
                {
                    return GetStartAddressFor300VDigitalComponent(component);
                }

                if (component.IsAnalogComponent)
                {
                    return GetStartAddressFor300VAnalogComponent(component);
                }
            }

            if (component.BusComponentType == EVPBusComponentType.OnboardPeripheral)
            {
                // After Initialize the stored start is the input area minus one, so this branch is
                // taken and the start sits at the last input address, e.g. 1023 for an area of
                // 1024.
                if (InputAddressArea >= this._startImdiagnosticaddress)
                {
                    return this._startImdiagnosticaddress;
                }

                return (int)InputAddressArea - 1;
            }

            return 0;
        }

        /// <summary>
        /// Each rack spans 128 addresses and each slot 16, counted from slot 4: rack 1, slot 6
        /// gives 128 + 2 * 16 = 160.
        /// </summary>
        private int GetStartAddressFor300VAnalogComponent(IVPComponent component)
        {
            const int lengthPerSlot = 16;

            return 0 + 128 * component.RackNumber + lengthPerSlot * (component.SlotNumber - FirstSlot300VComponent);
        }

        /// <summary>
        /// Each rack spans 32 addresses and each slot 4, counted from slot 4: rack 2, slot 5 gives
        /// 64 + 4 = 68.
        /// </summary>
        private int GetStartAddressFor300VDigitalComponent(IVPComponent component)
        {
            const int lengthPerSlot = 4;

            return 0 + 32 * component.RackNumber + lengthPerSlot * (component.SlotNumber - FirstSlot300VComponent);
        }

        /// <summary>
        ///     sets start addresses for device components, sub elements and their io sub elements in device
        /// </summary>
        /// <param name="device"></param>
        public void InitProcessImages(IVPDevice device)
        {
            // Each component's own addresses are appended before its CPs and IO elements, and
            // every append raises its own events before the final device-level Add event.
            foreach (var component in device.Components.OfType<IVPBusComponent>())
            {
                if (component.BusComponentType == EVPBusComponentType.OnboardAnalog)
                {
                    // A zero start counts as unset, so onboard analog components get the PAE or
                    // PAA size as start, e.g. PAESize 128 gives input start 128; nonzero starts
                    // are kept.
                    if (component.InputStartAddress == 0)
                    {
                        component.InputStartAddress = PAESize;
                    }

                    if (component.OutputStartAddress == 0)
                    {
                        component.OutputStartAddress = PAASize;
                    }
                }

                AppendToImages(component, true);

                // Only onboard CPs with parametrization enabled get image entries.
                var cps = component.OnBoardCps
                    .Where(cp => cp.ParametrizationDisabled == false)
                    .ToList();
                if (cps.Any())
                {
                    foreach (var cp in cps)
                    {
                        AppendToImages(component, cp);
                    }
                }

                if (component is VPComponentCpu cpuComponent)
                {
                    foreach (var onboardIe in cpuComponent.OnBoardIos)
                    {
                        AppendToImages(cpuComponent, onboardIe);
                    }

                    // IO sub items of intelligent slave elements are appended under the CPU
                    // component, not under the slave element.
                    foreach (var slaveElement in cpuComponent.Elements.OfType<IVPIntelligentSlaveElement>())
                    {
                        slaveElement.SubItems.OfType<IVPElementIo>().ForEach(e => AppendToImages(cpuComponent, e));
                    }
                }
                else
                {
                    // For other components, PN-extension IO and device-component IO sub items are
                    // left out of the images.
                    foreach (var io in component.SubItems.OfType<IVPElementIo>().Where(p => !(p is IVPElementIoPnExt) && !(p is IVPElementIoDeviceComponent)))
                    {
                        AppendToImages(component, io);
                    }
                }
            }

            // This device-level event uses type Add, while the per-item appends above use Added.
            OnAddressChange(EVPEventType.Add, device, VPAddressChangeEventArgs.EVPItemType.Device);
        }

        /// <summary>
        ///     Append new component to image, fires address change event
        /// </summary>
        /// <param name="cpuComponent"></param>
        /// <param name="element"></param>
        /// <param name="fireEvents"></param>
        public void AppendToImages(
            IVPComponent cpuComponent,
            IVPElement element,
            bool fireEvents = true)
        {
            // Runs the per-type append for input, then output, so with fireEvents true two
            // Component events are raised even when the element fits only one image.
            AppendToImagesByType(cpuComponent, element, EVPAccessType.InputAccess, fireEvents);
            AppendToImagesByType(cpuComponent, element, EVPAccessType.OutputAccess, fireEvents);
        }

        /// <summary>
        /// CP elements only reach the input image; IO elements need a bus component and land in the
        /// input image when they have input bytes or a diagnostic address, and in the output image
        /// when they have output bytes. The event fires whenever fireEvents is true, even if
        /// nothing was appended.
        /// </summary>
        private void AppendToImagesByType(
            IVPComponent component,
            IVPElement element,
            EVPAccessType type,
            bool fireEvents)
        {
            // Fieldbus element
            if (element is IVPElementCp elementCp)
            {
                AppendToInputImagesByType(component, elementCp, type);
            }

            // I/O element
            if (element is IVPElementIo io && component is IVPBusComponent busComponent)
            {
                // diagnostic address or size > 0 when AccessType is Input
                if (type == EVPAccessType.InputAccess)
                {
                    if (io.DiagnosticAddress != 0 || io.ByteSizeInput > 0)
                    {
                        AppendToInputImagesByType(busComponent, io, type);
                    }
                }

                // size > 0 when AccessType is Output
                if (type == EVPAccessType.OutputAccess
                    && io.ByteSizeOutput > 0)
                {
                    AppendToOutputImagesByType(busComponent, io, type);
                }
            }

            if (fireEvents)
            {
                OnAddressChange(EVPEventType.Added, component, VPAddressChangeEventArgs.EVPItemType.Component, type);
            }
        }

        private void AppendToInputImagesByType(
            IVPBusComponent component,
            IVPElementIo element,
            EVPAccessType type)
        {
            if (type == EVPAccessType.InputAccess)
            {
                InputAdressImage.AppendNewComponent(component, element);
            }
        }

        /// <summary>
        /// The extra fieldbus entry is added only when the master's configuration supports a
        /// diagnostic address and no entry for this element and fieldbus exists yet, which keeps
        /// repeated appends from adding it twice.
        /// </summary>
        private void AppendToInputImagesByType(
            IVPComponent component,
            IVPElementCp element,
            EVPAccessType type)
        {
            if (type == EVPAccessType.InputAccess)
            {
                InputAdressImage.AppendNewComponent(component, element);

                // Append element for fieldbus diagnose address to image
                if (element is IVPIElemFieldbusMaster elemFieldbusMaster
                    && elemFieldbusMaster.FieldbusConfiguration is IVPFieldbusConfiguration
                    && elemFieldbusMaster.FieldbusConfiguration.SupportDiagnosticAddress
                    && GetFirstEntry(element, elemFieldbusMaster.FieldbusConfiguration) == null)
                {
                    InputAdressImage.AppendNewComponent(
                        component, element, elemFieldbusMaster.FieldbusConfiguration);
                }
            }
        }

        private void AppendToOutputImagesByType(
            IVPBusComponent component,
            IVPElementIo element,
            EVPAccessType type)
        {
            if (type == EVPAccessType.OutputAccess)
            {
                OutputAdressImage.AppendNewComponent(component, element);
            }
        }

        /// <summary>
        ///     Append new bus component to image and fires address change event.
        /// </summary>
        /// <param name="component">
        ///     The component.
        /// </param>
        /// <param name="fireEvents">
        ///     The fire events.
        /// </param>
        private void AppendToImages(
            IVPBusComponent component,
            bool fireEvents = true)
        {
            // Appends according to the component's input and output flags for both types, then
            // adds the diagnostic address as a separate input entry when the component has one.
            AppendToImagesByType(component, EVPAccessType.InputAccess, fireEvents);
            AppendToImagesByType(component, EVPAccessType.OutputAccess, fireEvents);

            if (component.IsDiagnosticAddress)
            {
                InputAdressImage.AppendNewComponent(component, true);
            }
        }

        /// <summary>
        /// A component with neither input nor output is still appended to the input image; the type
        /// checks inside the helpers make each call touch only the image of its own access type.
        /// </summary>
        private void AppendToImagesByType(
            IVPBusComponent component,
            EVPAccessType type,
            bool fireEvents)
        {
            if (component.HasInput)
            {
                AppendToInputImagesByType(component, type);
            }

            if (component.HasOutput)
            {
                AppendToOutputImagesByType(component, type);
            }

            if (!component.HasInput && (!component.HasOutput))
            {
                AppendToInputImagesByType(component, type);
            }

            if (fireEvents)
            {
                OnAddressChange(
                    EVPEventType.Added, component, VPAddressChangeEventArgs.EVPItemType.BusComponent, type);
            }
        }

        private void AppendToInputImagesByType(IVPBusComponent component, EVPAccessType type)
        {
            if (type == EVPAccessType.InputAccess)
            {
                InputAdressImage.AppendNewComponent(component, false);
            }
        }

        private void AppendToOutputImagesByType(IVPBusComponent component, EVPAccessType type)
        {
            if (type == EVPAccessType.OutputAccess)
            {
                OutputAdressImage.AppendNewComponent(component, false);
            }
        }

        /// <summary>
        ///     Remove component or element from addressimages, fires address change event
        /// </summary>
        /// <param name="component"></param>
        /// <param name="element"></param>
        /// <param name="fireEvents"></param>
        public void RemoveAddresses(
            IVPBusComponent component,
            IVPElementIo element = null,
            bool fireEvents = true)
        {
            // Removes from both images in turn; with an element given only that element's entries
            // go, otherwise the component's own entries.
            RemoveAddressesByType(component, element, EVPAccessType.InputAccess, fireEvents);
            RemoveAddressesByType(component, element, EVPAccessType.OutputAccess, fireEvents);
        }


        /// <summary>
        /// 	Remove address if element != null, firing event included
        /// </summary>
        public void RemoveAddressesByType(
            IVPElementCp element,
            bool fireEvents,
            IVPFieldbusConfiguration fieldbus = null)
        {
            // CP entries live only in the input image. The fieldbus is passed to RemoveElement as
            // given, so the same element can be removed once without and once with a fieldbus, as
            // ApplyNewAddressForElements does.
            if (element != null)
            {
                InputAdressImage.RemoveElement(element, fieldbus);

                if (fireEvents)
                {
                    OnAddressChange(
                        EVPEventType.Removed,
                        element,
                        VPAddressChangeEventArgs.EVPItemType.Element);
                }
            }
        }

        /// <summary>
        /// Remove DiagnosticAddress for element.
        /// </summary>
        public void RemoveAddressesByType(
            IVPElement element,
            EVPAccessType accessType,
            IVPFieldbusConfiguration fieldbus = null)
        {
            // Unlike the other removals, this one always raises the Removed event; a null element
            // is ignored.
            if (element != null)
            {
                if (accessType == EVPAccessType.OutputAccess)
                {
                    OutputAdressImage.RemoveElement(element, fieldbus);
                }
                else
                {
                    InputAdressImage.RemoveElement(element, fieldbus);
                }

                OnAddressChange(
                    EVPEventType.Removed,
                    element,
                    VPAddressChangeEventArgs.EVPItemType.Element,
                    accessType);
            }
        }

        /// <summary>
        ///     removes address images by AccessType if element is null, otherwise calls
        ///     RemoveElement for Input/OutputAdressImage
        /// </summary>
        /// <param name="component"></param>
        /// <param name="element">
        ///     The element.
        /// </param>
        /// <param name="type">
        ///     The type.
        /// </param>
        /// <param name="fireEvents">
        ///     The fire Events.
        /// </param>
        public void RemoveAddressesByType(
            IVPBusComponent component,
            IVPElementIo element,
            EVPAccessType type,
            bool fireEvents)
        {
            // When an element is given, only the element is removed, from the image of this access
            // type, and the method returns without touching the component.
            if (element != null)
            {
                RemoveInputAddressImages(element, type);
                RemoveOutputAddressImages(element, type);

                if (fireEvents)
                {
                    OnAddressChange(
                        EVPEventType.Removed,
                        element,
                        VPAddressChangeEventArgs.EVPItemType.Element,
                        type);
                }

                return;
            }

            if (component == null)
            {
                return;
            }

            if (component.HasOutput)
            {
                RemoveOutputAddressImages(component, type);
            }

            // Mirrors appending: components with neither input nor output are removed from the
            // input image, where they were appended.
            if (component.HasInput || (!component.HasOutput && !component.HasInput))
            {
                RemoveInputAddressImages(component, type);
            }

            if (fireEvents)
            {
                OnAddressChange(
                    EVPEventType.Removed,
                    component,
                    VPAddressChangeEventArgs.EVPItemType.BusComponent,
                    type);
            }
        }

        private void RemoveOutputAddressImages(IVPBusComponent component, EVPAccessType type)
        {
            if (type == EVPAccessType.OutputAccess)
            {
                OutputAdressImage.RemoveComponent(component);
            }
        }

        private void RemoveOutputAddressImages(IVPElementIo element, EVPAccessType type)
        {
            if (type == EVPAccessType.OutputAccess)
            {
                OutputAdressImage.RemoveElement(element, null);
            }
        }

        private void RemoveInputAddressImages(IVPBusComponent component, EVPAccessType type)
        {
            if (type == EVPAccessType.InputAccess)
            {
                InputAdressImage.RemoveComponent(component);
            }
        }

        private void RemoveInputAddressImages(IVPElementIo element, EVPAccessType type)
        {
            if (type == EVPAccessType.InputAccess)
            {
                InputAdressImage.RemoveElement(element, null);
            }
        }

        /// <summary>
        ///     removes all process images, and their entries from device
        /// </summary>
        /// <param name="device"></param>
        public void RemoveProcessImages(IVPDevice device)
        {
            // Only components of the concrete VPBusComponent type are removed; each removal raises
            // its own events before the device-level Remove event.
            foreach (var busComponent in device.Components.OfType<VPBusComponent>())
            {
                RemoveAddresses(busComponent);
            }

            OnAddressChange(EVPEventType.Remove, device, VPAddressChangeEventArgs.EVPItemType.Device);
        }

        /// <summary>
        ///     Searches first entry for element, device and slave must match
        /// </summary>
        /// <param name="element"></param>
        /// <param name="fieldbus"></param>
        /// <returns></returns>
        public IVPAddressImageEntry GetFirstEntry(
            IVPElement element,
            IVPFieldbusConfiguration fieldbus = null)
        {
            // Matches by reference on both element and fieldbus, so a null fieldbus finds only
            // entries without fieldbus. When the input image has an entry collection only it is
            // searched; the output image is searched only when the input collection is null.
            return InputAdressImage.AdressImageEntries != null
                       ? InputAdressImage.AdressImageEntries.Values.FirstOrDefault(
                           entry => ReferenceEquals(entry.Element, element)
                                    && ReferenceEquals(entry.Fieldbus, fieldbus))
                       : OutputAdressImage.AdressImageEntries.Values.FirstOrDefault(
                           entry => ReferenceEquals(entry.Element, element)
                                    && ReferenceEquals(entry.Fieldbus, fieldbus));
        }

        /// <summary>
        ///     Searches first entry for component, device and slave must match
        /// </summary>
        /// <param name="component"></param>
        /// <returns></returns>
        /// <returns></returns>
        public IVPAddressImageEntry GetFirstEntry(IVPBusComponent component)
        {
            // The input image is searched for components with input or a nonzero diagnostic
            // address, provided its collection exists; otherwise the output image. Returns null
            // when nothing matches or the chosen collection is null.
            return (component.HasInput || component.DiagnosticAddress != 0)
                   && InputAdressImage.AdressImageEntries != null
                ? InputAdressImage?.AdressImageEntries?.Values.FirstOrDefault(
                    entry => ReferenceEquals(entry.Component, component))
                : OutputAdressImage?.AdressImageEntries?.Values.FirstOrDefault(
                    entry => ReferenceEquals(entry.Component, component));
        }

        /// <summary>
        ///     Searches first entry in inputimage and then in output image.
        ///     If none, returns null
        /// </summary>
        /// <param name="filterPredicate">
        ///     The filterPredicate.
        /// </param>
        /// <returns>
        ///     The <see cref="IVPAddressImageEntry" />.
        /// </returns>
        public IVPAddressImageEntry GetFirstEntry(Func<IVPAddressImageEntry, bool> filterPredicate)
        {
            // Input entries come first in the concatenation, so an input match wins over an output
            // match.
            return InputAdressImage.AdressImageEntries == null
                       ? OutputAdressImage.AdressImageEntries.Values.FirstOrDefault(filterPredicate)
                       : OutputAdressImage.AdressImageEntries == null
                           ? InputAdressImage.AdressImageEntries.Values.FirstOrDefault(filterPredicate)
                           : InputAdressImage.AdressImageEntries.Values.Concat(
                                 OutputAdressImage.AdressImageEntries.Values).FirstOrDefault(filterPredicate);
        }

        /// <summary>
        ///     Validates next address range, checks if overlapping with other entries and are within adress image
        /// </summary>
        /// <param name="component"></param>
        /// <param name="rangeStart"></param>
        /// <param name="accessType"></param>
        /// <returns></returns>
        public VPValidationResult ValidateAddressRange(
            IVPBusComponent component,
            uint rangeStart,
            EVPAccessType accessType)
        {
            // Any access type other than input is validated as output.
            var validationtype = accessType == EVPAccessType.InputAccess
                                     ? EVPAccessType.InputAccess
                                     : EVPAccessType.OutputAccess;
            var error = string.Empty;
            var isValid = NewStartAddressValidation(rangeStart, validationtype, component, null, ref error);
            return new VPValidationResult(isValid, error);
        }

        /// <summary>
        ///     Validates next address range, checks if overlapping with other entries and are within adress image
        /// </summary>
        /// <param name="element"></param>
        /// <param name="rangeStart"></param>
        /// <param name="accessType"></param>
        /// <returns></returns>
        public VPValidationResult ValidateAddressRange(IVPElement element, uint rangeStart, EVPAccessType accessType)
        {
            var error = string.Empty;
            var test = NewStartAddressValidation(rangeStart, accessType, null, element, ref error);
            return new VPValidationResult(test, error);
        }

        /// <summary>
        ///     Checks if new range start/endaddress are in range of process adress images
        /// </summary>
        /// <param name="newStartAddress"></param>
        /// <param name="rangeLength"></param>
        /// <param name="accessType"></param>
        /// <returns></returns>
        public VPValidationResult ValidateAddressRange(
            uint newStartAddress,
            uint rangeLength,
            EVPAccessType accessType)
        {
            var error = string.Empty;
            // Builds a throwaway entry without component or element, e.g. start 100 and length 8
            // give end 107, and checks it for overlap in the image of this access type.
            var addressImageEntry = CreateNewAddressImageEntry(
                null,
                null,
                newStartAddress,
                newStartAddress + (rangeLength - 1),
                0, 0);
            return new VPValidationResult(
                CheckStartAddress(addressImageEntry, accessType, ref error), error);
        }

        /// <summary>
        ///     Validates the new start address and applies it to the component or element.
        /// </summary>
        /// <exception cref="VPSystemException">Thrown if the new start address is not valid</exception>
        public void ApplyAddress(
            uint newStartAddress,
            EVPAccessType accessType,
            IVPBusComponent component,
            IVPElement element,
            IVPFieldbusConfiguration fieldbus = null)
        {
            var error = string.Empty;
            // Runs the same validation as ApplyNewAddress, but a failure throws, carrying the
            // validation text or a default text when that is empty.
            if (!NewStartAddressValidation(newStartAddress, accessType, component, element, ref error))
            {
                throw new VPSystemException(
                    this,
                    "VPAdressManager::ApplyAddress",
                    !string.IsNullOrEmpty(error)
                        ? error
                        : LanguageManager.GetText(22007173, "@Fehler bei der adresskonfiguration"));
            }

            // Without an element the component's own address is moved.
            if (element == null)
            {
                ApplyNewAddressForComponents(newStartAddress, accessType, component);
                return;
            }

            ApplyNewAddressForElements(newStartAddress, accessType, component, element, fieldbus);
        }

        /// <summary>
        ///     Appends the component, or the element if given, to the address images and fires address change events.
        /// </summary>
        public void AppendNewItem(
            IVPBusComponent component,
            IVPElement element = null,
            IVPFieldbusConfiguration fieldbus = null)
        {
            // A null element appends the component to both images, including its diagnostic entry;
            // otherwise only the element is appended under the component.
            if (element == null)
            {
                AppendToImages(component, true);
                return;
            }

            AppendToImages(component, element, true);
        }

        /// <summary>
        /// Calculates the next free start address for search method.
        /// </summary>
        /// <param name="accessType"></param>
        /// <param name="addressRange">
        /// Length of the Address range that shall be found
        /// </param>
        /// <param name="searchStartOffset">Offset at which the search starts, needed when new image entry shall not be placed before last image entry
        /// (Scenario: Add Element to Cp with last image entry on PN onboard Port, without offset the new add element would be in the middle of PN port image entries)
        /// </param>
        /// <exception cref="VPSystemException">Thrown if no free address was found</exception>
        /// <exception cref="VPSystemException">Thrown if the range was not free on the provided <see cref="VPAdressImage"/></exception>
        /// <returns>Start address of a free address range on the image for the provided range length</returns>
        public uint GetNextFreeStartAddress(EVPAccessType accessType, uint addressRange, uint searchStartOffset = 0)
        {
            // set start adress for input or output.
            // use the calculate next free adress function that exist in the different adressImages
            if (accessType == EVPAccessType.InputAccess)
            {
                // The second argument is true only for a zero-length request; the offset is handed
                // to the image unchanged.
                return InputAdressImage.CalculateNextFreeAdress(
                    addressRange, addressRange == 0, searchStartOffset);
            }

            return OutputAdressImage.CalculateNextFreeAdress(addressRange, addressRange == 0, searchStartOffset);
        }

        /// <summary>
        /// Trigger the AddressChange event.
        /// </summary>
        protected virtual void OnAddressChange(
            EVPEventType changetype,
            IVPItem item,
            VPAddressChangeEventArgs.EVPItemType itemType,
            EVPAccessType accessType)
        {
            AddressChange?.Invoke(
                this,
                new VPAddressChangeEventArgs
                    {
                        EventType = changetype,
                        ItemChanged = item,
                        ItemType = itemType,
                        AccessType = accessType
                    });
        }

        /// <summary>
        /// Trigger the AddressChange event, default accesstype is none
        /// </summary>
        protected virtual void OnAddressChange(EVPEventType changetype, IVPItem item, VPAddressChangeEventArgs.EVPItemType itemType)
        {
            AddressChange?.Invoke(
                           this,
                           new VPAddressChangeEventArgs
                           {
                               EventType = changetype,
                               ItemChanged = item,
                               ItemType = itemType,
                           });
        }

        /// <summary>
        /// Accepts a range only when start and end lie inside the area for the type: with an input
        /// area of 1024, start 1020 and 8 bytes give end 1027, which fails with an error naming 0
        /// to 1023.
        /// </summary>
        public bool CheckProcessImageSize(int newValue, int byteSize, EVPAccessType type, ref string error)
        {
            var maxAddress = InputAddressArea;
            if (type == EVPAccessType.OutputAccess)
            {
                maxAddress = OutputAddressArea;
            }

            var endaddress = newValue + byteSize - 1;
            if (newValue < 0 || newValue >= maxAddress || endaddress >= maxAddress)
            {
                error = string.Format(LanguageManager.GetText(22007000, "Der gesamte Wertebereich muss innerhalb des Intervalls von {0} bis {1} liegen"), 0, maxAddress - 1);
                return false;
            }

            return true;
        }

        public bool CheckStartAddress(IVPAddressImageEntry entry, int newStartAddress, int newEndAddress, EVPAccessType type, ref string error)
        {
            // The overlap flag is reset on every check; only a later mediator result can set it
            // again.
            DoVariablesOverlapWithProjectVariables = false;
            IVPAddressImageEntry itemExistsInEntry = null;
            var currentImage = InputAdressImage;
            if (type == EVPAccessType.OutputAccess)
            {
                currentImage = OutputAdressImage;
            }

            // The caller's start and end are checked against the image of the access type, and
            // only a clash that reports its entry counts as taken.
            if (currentImage.ContainsAddress(newStartAddress,
                                                            newEndAddress, entry, ref itemExistsInEntry)
                && itemExistsInEntry != null)
            {
                try
                {
                    // A clash with a slot-0 bus component that has input or output is accepted
                    // when the clashing entry starts at that component's diagnostic address; the
                    // error is cleared so no message shows.
                    if (itemExistsInEntry.Component is IVPBusComponent
                        && ((IVPBusComponent)itemExistsInEntry.Component).SlotNumber == 0)
                    {
                        if (((IVPBusComponent)itemExistsInEntry.Component).HasInput
                            || ((IVPBusComponent)itemExistsInEntry.Component).HasOutput)
                        {
                            if (((IVPBusComponent)itemExistsInEntry.Component).DiagnosticAddress
                                == itemExistsInEntry.StartAdress)
                            {
                                // Cpu related change - Initialization process works as intended.
                                // Errorstring is empty because in an Result list of the ADM
                                // an error would be shown which is not necessary based on the Cpu related changes.
                                error = string.Empty;
                                return true;
                            }
                        }
                    }

                    // The cast to VPDevice throws InvalidCastException when the owner is another
                    // type; the handler below rethrows it with device, slave and both address
                    // ranges.
                    error = string.Format(
                        LanguageManager.GetText(22007001, "Adresse ist schon vergeben. [Gerät: {0}, Baugruppe: {1}]"),
                        ((VPDevice)itemExistsInEntry.Component.ItemOwner).TreeCaption, itemExistsInEntry.Component.ModulShortInfo);
                }
                catch (InvalidCastException)
                {
                    throw new InvalidCastException(string.Format(
                        LanguageManager.GetText(
                            22007183,
                            "InvalidCastException - Device: {0}, Slave: {1}, neue Startadresse: {2}, neue Endadresse: {3}, alte Startadresse: {4}, alte Endadresse: {5}, Adresse momentan vergeben an: {6}"),
                        CpuDevice.TreeCaption,
                        entry.Component.ItemOwner is IVPDevice
                            ? ((IVPDevice)entry.Component.ItemOwner).TreeCaption
                            : entry.Component.ItemOwner.Name,
                        newStartAddress,
                        newEndAddress,
                        entry.StartAdress,
                        entry.EndAdress,
                        itemExistsInEntry.Component.ItemOwner.Name));
                }
                catch (System.Exception ex)
                {
                    // Any other failure is rethrown as a plain exception with the same details,
                    // the original message filling the last placeholder.
                    throw new System.Exception(string.Format(
                        LanguageManager.GetText(
                            22007184,
                            "{7} - Device: {0}, Slave: {1}, neue Startadresse: {2}, neue Endadresse: {3}, alte Startadresse: {4}, alte Endadresse: {5}, Adresse momentan vergeben an: {6}"),
                        CpuDevice.TreeCaption,
                        entry.Component.ItemOwner is IVPDevice
                            ? ((IVPDevice)entry.Component.ItemOwner).TreeCaption
                            : entry.Component.ItemOwner.Name,
                        newStartAddress,
                        newEndAddress,
                        entry.StartAdress,
                        entry.EndAdress,
                        itemExistsInEntry.Component.ItemOwner.Name,
                        ex.Message));
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks the entry's own start and end rather than separate values, against the image of
        /// the access type.
        /// </summary>
        private bool CheckStartAddress(IVPAddressImageEntry entry, EVPAccessType type, ref string error)
        {
            IVPAddressImageEntry itemExistsInEntry = null;
            var adressImage = InputAdressImage;
            if (type == EVPAccessType.OutputAccess)
            {
                adressImage = OutputAdressImage;
            }

            if (adressImage.ContainsAddress(
                (int)entry.StartAdress, (int)entry.EndAdress, entry, ref itemExistsInEntry)
                && itemExistsInEntry != null)
            {
                error = string.Format(
                    LanguageManager.GetText(22007001, "Adresse ist schon vergeben. [Gerät: {0}, Baugruppe: {1}]"),
                    ((VPDevice)itemExistsInEntry.Component.ItemOwner).TreeCaption, itemExistsInEntry.Component.ModulShortInfo);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only writes the error text for address 0 and returns nothing, so callers still decide
        /// validity from the later checks.
        /// </summary>
        public void DiagnosticAddressZero(int newValue, ref string error)
        {
            if (newValue == 0)
            {
                error = LanguageManager.GetText(22007002, "Ungültige diagnosse adresse");
            }
        }

        /// <summary>
        ///     checks if new start address is valid and applies throw address image entry
        ///     to component or element, then calls event
        /// </summary>
        /// <param name="newStartAddress">
        ///     The new Start Address.
        /// </param>
        /// <param name="type">
        ///     The type.
        /// </param>
        /// <param name="component">
        ///     The component.
        /// </param>
        /// <param name="element">
        ///     The element.
        /// </param>
        /// <param name="fieldbus">
        ///     The fieldbus.
        /// </param>
        /// <returns>
        ///     The <see cref="bool" />.
        /// </returns>
        public bool ApplyNewAddress(
            uint newStartAddress,
            EVPAccessType type,
            IVPBusComponent component,
            IVPElement element,
            IVPFieldbusConfiguration fieldbus = null)
        {
            // Returns false on failed validation instead of throwing; when both element and
            // component are given, the element path is taken.
            var error = string.Empty;
            if (!NewStartAddressValidation(newStartAddress,
                                           type, component, element, ref error))
            {
                return false;
            }

            if (element != null)
            {
                ApplyNewAddressForElements(newStartAddress, type, component, element, fieldbus);
                return true;
            }

            if (component != null)
            {
                ApplyNewAddressForComponents(newStartAddress, type, component);
                return true;
            }

            return true;
        }

        private bool NewStartAddressValidation(
            uint newStartAddress,
            EVPAccessType type,
            IVPBusComponent component,
            IVPElement element,
            ref string errorString)
        {
            VPAdressImageEntry newEntry = null;

            // new entry for element
            if (element != null)
            {
                // IO input range: start 100 with 4 input bytes ends at 103; with 0 input bytes the
                // entry covers the start address alone, as for a diagnostic address.
                if (element is IVPElementIo elementIo
                    && type == EVPAccessType.InputAccess)
                {
                    var endAdress = newStartAddress;
                    if (elementIo.ByteSizeInput != 0)
                    {
                        endAdress = (uint)(newStartAddress + elementIo.ByteSizeInput - 1);
                    }

                    newEntry = CreateNewAddressImageEntry(component, element, newStartAddress, endAdress,
                        (uint)elementIo.ByteSizeInput, (uint)elementIo.BitSizeInput);
                }

                if (element is IVPElementIo elementIo2
                    && type == EVPAccessType.OutputAccess)
                {
                    // Output range: start 20 with 2 output bytes ends at 21.
                    newEntry = CreateNewAddressImageEntry(component, element, newStartAddress,
                        (uint)(newStartAddress + elementIo2.ByteSizeOutput - 1), (uint)elementIo2.ByteSizeOutput,
                        (uint)elementIo2.BitSizeOutput);
                }

                // Non-IO elements such as CPs get a one-address entry.
                if (!(element is IVPElementIo))
                {
                    newEntry = CreateNewAddressImageEntry(component, element, newStartAddress, newStartAddress, 0, 0);
                }
            }
            else if (component != null)
            {
                // new entry for input
                if (type == EVPAccessType.InputAccess)
                {
                    // Component has InputAccess, but no input or output adresses -> accessType is diagnostic
                    if (component.ByteSizeInput == 0 && component.ByteSizeOutput == 0 && newStartAddress != component.DiagnosticAddress)
                    {
                        // A component without input and output bytes uses its input address as
                        // diagnostic address; when that differs from the current one, it is
                        // checked as a single address for overlap and range, and the method
                        // returns here.
                        DiagnosticAddressZero((int)newStartAddress, ref errorString);
                        var diagnosticEntry = CreateNewAddressImageEntry(
                            component, null, newStartAddress, (uint)(newStartAddress + component.ByteSizeInput),
                            (uint)component.ByteSizeInput, (uint)component.BitSizeInput);

                        if (!CheckStartAddress(diagnosticEntry, (int)newStartAddress, (int)newStartAddress, type,
                                ref errorString))
                        {
                            return false;
                        }

                        if (!AddressInsideRange(diagnosticEntry, type, ref errorString))
                        {
                            return false;
                        }

                        return true;
                    }

                    // Input range: start 0 with 8 input bytes ends at 7.
                    newEntry = CreateNewAddressImageEntry(
                        component, null, newStartAddress, (uint)(newStartAddress + component.ByteSizeInput - 1),
                        (uint)component.ByteSizeInput, (uint)component.BitSizeInput);
                }

                // new entry for output
                if (type == EVPAccessType.OutputAccess)
                {
                    newEntry = CreateNewAddressImageEntry(component, null, newStartAddress,
                        (uint)(newStartAddress + component.ByteSizeOutput - 1), (uint)component.ByteSizeOutput,
                        (uint)component.BitSizeOutput);
                }
            }

            // Overlap is checked before range, so an address that both clashes and exceeds the
            // area reports the clash.
            if (!CheckStartAddress(newEntry, type, ref errorString))
            {
                return false;
            }

            if (!AddressInsideRange(newEntry, type, ref errorString))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only the end address is tested, against the area size minus one: with an output area of
        /// 256, an entry ending at 260 fails.
        /// </summary>
        private bool AddressInsideRange(VPAdressImageEntry entry, EVPAccessType type, ref string error)
        {
            var maxAdressValue = MaxInputAddressValue;
            if (type == EVPAccessType.OutputAccess)
            {
                maxAdressValue = MaxOutputAddressValue;
            }

            if (entry.EndAdress > maxAdressValue)
            {
                error = string.Format(LanguageManager.GetText(22007000, "Der gesamte Wertebereich muss innerhalb des Intervalls von {0} bis {1} liegen"), 0, maxAdressValue);
                return false;
            }

            return true;
        }

        private VPAdressImageEntry CreateNewAddressImageEntry(
            IVPComponent component, IVPElement element, uint startaddress, uint endaddress, uint byteSize, uint bitSize)
        {
            return new VPAdressImageEntry
                                        {
                                            Component = component,
                                            Element = element,
                                            StartAdress = startaddress,
                                            EndAdress = endaddress,
                                            ByteSize = byteSize,
                                            BitSize = bitSize
                                        };
        }

        private void ApplyNewAddressForComponents(
            uint newStartAddress, EVPAccessType type, IVPBusComponent component)
        {
            // The component is taken out of the image for this type, its address rewritten and
            // then re-appended, all without events, so the single ChangeCurrent event at the end
            // reports the move.
            RemoveAddressesByType(component, null, type, false);

            SetNewAddressForComponents(component, type, newStartAddress);

            AppendToImagesByType(component, type, false);

            // Onboard CPs of the component are appended again for the same access type.
            foreach (var elementCp in component.SubItems.OfType<IVPElementCp>().Where(p => p.IsOnBoard))
            {
                AppendToImagesByType(component, elementCp, type, false);
            }

            var elem =
                component.Elements.FirstOrDefault(
                        element => element is IElemVariables) as IElemVariables;

            // The variables configuration is updated from the moved component before its variables
            // are checked.
            elem?.VariablesConfiguration?.Update((VPItem)component);

            if (elem?.VariablesConfiguration is IVPS7VariableOwner s7VariableOwner)
            {
                // The union of the component's S7 variables is broadcast; any result the mediator
                // reports through UpdateStatus sets DoVariablesOverlapWithProjectVariables.
                SendCommand(
                    EVPVariablesAddressMediatorCommands.CheckAvailability,
                    s7VariableOwner.UnionOfVariables().ToList());
            }
            else
            {
                // Without S7 variables there is nothing to compare, so the flag is cleared.
                DoVariablesOverlapWithProjectVariables = false;
            }

            OnAddressChange(EVPEventType.ChangeCurrent, component, VPAddressChangeEventArgs.EVPItemType.BusComponent, type);
        }

        private void SetNewAddressForComponents(
            IVPBusComponent component, EVPAccessType type, uint newStartAddress)
        {
            // An input address on a component without input is stored as its diagnostic address.
            if (type == EVPAccessType.InputAccess)
            {
                if (component.HasInput)
                {
                    component.InputStartAddress = (int)newStartAddress;
                }
                else
                {
                    component.DiagnosticAddress = (int)newStartAddress;
                }
            }
            else
            {
                component.OutputStartAddress = (int)newStartAddress;
            }
        }

        private void ApplyNewAddressForElements(
            uint newStartAddress,
            EVPAccessType type,
            IVPBusComponent component,
            IVPElement element,
            IVPFieldbusConfiguration fieldbus)
        {
            if (element is IVPElementIo elementIo)
            {
                // IO elements are removed only from the image of this type before the new address
                // is written.
                RemoveAddressesByType(component, elementIo, type, false);
                SetNewAddressForElementIO(elementIo, type, newStartAddress);
            }

            if (element is IVPElementCp elementCp)
            {
                // CP elements lose both their plain entry and their fieldbus entry before the new
                // address is written.
                RemoveAddressesByType(elementCp, false);
                RemoveAddressesByType(elementCp, false, fieldbus);
                SetNewAddressForElementCP(elementCp, fieldbus, newStartAddress);
            }

            // Re-appending adds the element again, now carrying its new address, to the image of
            // this type.
            AppendToImagesByType(component, element, type, false);
            var elem =
                (element.SubItems.FirstOrDefault(
                        elem1 => elem1 is IElemVariables))
                as IElemVariables;

            // The element's variables configuration, if present, is updated; unlike component
            // moves no mediator check follows.
            elem?.VariablesConfiguration.Update(element as VPItem);

            OnAddressChange(EVPEventType.ChangeCurrent, element, VPAddressChangeEventArgs.EVPItemType.Element, type);
        }

        private void SetNewAddressForElementCP(
            IVPElementCp elemCp, IVPFieldbusConfiguration fieldbus, uint newStartAddress)
        {
            // With a fieldbus the address becomes the fieldbus diagnostic address, otherwise the
            // CP's onboard input address.
            if (fieldbus != null)
            {
                fieldbus.DiagnosticAddress = (int)newStartAddress;
            }
            else
            {
                elemCp.OnBoardValues.VBusInputAdress = (int)newStartAddress;
            }
        }

        private void SetNewAddressForElementIO(
            IVPElementIo elemIo, EVPAccessType type, uint newStartAddress)
        {
            if (type == EVPAccessType.InputAccess)
            {
                if (elemIo.ByteSizeInput > 0)
                {
                    elemIo.InputStartAdress = (int)newStartAddress;
                }
                else // if input size == 0 then diagnostic input address
                {
                    elemIo.DiagnosticAddress = (int)newStartAddress;
                }
            }
            else
            {
                // The output start is written regardless of the element's output size.
                elemIo.OutputStartAdress = (int)newStartAddress;
            }
        }

        #endregion

        public void ReceiveCommand(EVPVariablesAddressMediatorCommands argument, IList<IVPS7Variable> variables)
        {
            //AddressManager doesn't receive Commands.
        }

        public void SendCommand(EVPVariablesAddressMediatorCommands argument, IList<IVPS7Variable> variables)
        {
            // Nothing is sent while no mediator is set.
            VariablesAddressMediator?.BroadcastCommand(argument, variables, this);
        }

        public void UpdateStatus(EVPVariablesAddressMediatorResults argument)
        {
            // Any result other than overlap clears the flag.
            if (argument == EVPVariablesAddressMediatorResults.VariablesDoOverlapWithProjectVariables)
            {
                DoVariablesOverlapWithProjectVariables = true;
            }
            else
            {
                DoVariablesOverlapWithProjectVariables = false;
            }
        }

        public void InitializeMediatorParticipant(IVPVariablesAddressMediator mediator)
        {
            if (mediator is null)
            {
                VPLoggingFunctions.Error(this, "VPAdressManager:InitializeMediatorParticipant: the mediator is null");
                return;
            }

            VariablesAddressMediator = mediator;
            VariablesAddressMediator.AddParticipant(this);
        }
        /// <summary>
        /// Carries one address change: what happened, which item, what kind of item and which
        /// access type.
        /// </summary>
        public class VPAddressChangeEventArgs : EventArgs
        {
            #region Public Properties

            /// <summary>
            ///     Gets or sets the event type of the address change event.
            /// </summary>
            public EVPEventType EventType { get; set; }

            /// <summary>
            ///     Gets or sets the item which has changed it's address.
            /// </summary>
            public IVPItem ItemChanged { get; set; }

            /// <summary>
            ///     Gets or sets the item type of the item changed.
            /// </summary>
            public EVPItemType ItemType { get; set; }

            /// <summary>
            /// Holds the enum's default value when the event is raised through the overload without
            /// access type.
            /// </summary>
            public EVPAccessType AccessType { get; set; }

            #endregion

            #region Public Methods and Operators

            /// <summary>
            ///     Defines the item type of the ItemChanged
            /// </summary>
            public enum EVPItemType
            {
                None,

                Element,

                Component,

                BusComponent,

                Device
            }

            #endregion
        }

        /// <summary>
        /// Signature of AddressChange handlers, which receive this manager as sender.
        /// </summary>
        public delegate void VPChangeDelegate(object sender, VPAddressChangeEventArgs e);
    }
}
