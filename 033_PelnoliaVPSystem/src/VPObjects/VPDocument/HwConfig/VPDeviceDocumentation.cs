/*
 * Builds a printable hardware description of one device and stores it as XML text in a report data
 * object. Generate fills the shared _printData tree with the device name and caption, a list of
 * indexed images fetched on the UI dispatcher, and one component entry per bus module or interface
 * element, then serializes the tree. GenerateComponentsDocumentation routes bus modules into a
 * held-back CPU entry, a PLC list and a single-slot list, while the static helpers derive address
 * ranges and slot strings. Both lists are sorted by numeric slot, so the output is the CPU first,
 * then the PLC-side entries, then the remaining modules.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPModuls.Communication;
using Pelnolia.VPSystem.VPTypes.Extension;

namespace Pelnolia.VPSystem.VPObjects.VPDocument.HwConfig
{
    internal class VPDeviceDocumentation
    {
        /// <summary>
        /// Entry name under which the serialized XML is stored in the report's configurations.
        /// </summary>
        private const string DeviceDocumentationEntryName = "DEVICE_DOCUMENTATION";
        private IVPDevice _device;

        /// <summary>
        /// Suffix that marks a diagnostic input address in the display text, e.g. 1023 becomes
        /// "1023*".
        /// </summary>
        private const string DiagnosticAddressMarker = "*";

        /// <summary>
        /// Accumulates all output and is never reset, so calling Generate twice on one instance
        /// appends the images and components a second time.
        /// </summary>
        private readonly VPDeviceXml _printData = new VPDeviceXml { DeviceObjectData = new VPDeviceObjectDataXml() };

        public VPDeviceDocumentation(IVPDevice device)
        {
            _device = device;
        }

        /// <summary>
        /// Returns false only when component documentation fails, and writes to clonedReportData
        /// only on success. In the code here, GenerateComponentsDocumentation returns true on every
        /// path.
        /// </summary>
        public bool Generate(IVPItemDataObject clonedReportData)
        {
            _printData.DeviceObjectData.Name = _device.Name;
            _printData.DeviceObjectData.Type = _device.TreeCaption;

            // An empty string rather than null makes XmlSerializer still write the version
            // attribute, because null string attributes are omitted.
            _printData.DeviceObjectData.Version = string.Empty;

            // Counter captured by the Select lambda; it advances as AddRange enumerates the
            // images, so they get indexes 0, 1, 2 in order.
            var index = 0;

            _printData.Image.Entries.AddRange(GetImageDataForDevice().Select(i => new VPImageEntry
            {
                Index = index++,
                ImageData = i,
            }));

            // Components are built after the images, and nothing reaches the report unless this
            // step succeeds.
            if (!GenerateComponentsDocumentation())
                return false;

            // A StringWriter reports UTF-16, so the XML declaration written into this string names
            // utf-16 as its encoding.
            using (var output = new StringWriter())
            {
                var serializer = new XmlSerializer(typeof(VPDeviceXml));
                serializer.Serialize(output, _printData);
                // The whole document is stored as one string under the entry name and the key
                // "x_value".
                clonedReportData.Configurations.SetValue(DeviceDocumentationEntryName, "x_value", output.ToString());
            }

            return true;
        }

        private bool GenerateComponentsDocumentation()
        {
            // plcComponents collects interface entries of Ethernet and CPU modules, and
            // singleSlotsComponents collects other modules together with their elements.
            // cpuComponent keeps the CPU entry aside so it can lead the list.
            var plcComponents = new List<VPComponentXml>();
            var singleSlotsComponents = new List<VPComponentXml>();
            VPComponentXml cpuComponent = null;

            foreach (var busComponent in _device.Components.OfType<IVPBusComponent>())
            {
                // A module with an Ethernet CP contributes only its element entries, with no entry
                // for the module itself.
                if (busComponent.Elements.OfType<IVPElementCpEthernet>().Any())
                {
                    // Baugruppen besitzen ein Ethnet Interface
                    plcComponents.AddRange(GenerateElementsDocumentation(busComponent));
                }
                else if (busComponent.Elements.OfType<IVPIElemFieldbusMaster>().Any(e => e.ItemData.ItemGroup.Value == "SPEEDBUS"))
                {
                    // Speedbus ist nicht Dokumentationswürdig
                    continue;
                }
                else
                {
                    // Alle Buykomponenten auf dem Rack
                    var componentPrintData = new VPComponentXml
                    {
                        Order = busComponent.ModulOrderInfo,
                        InterfaceAddressInfo = string.Empty,
                        InputAddress = busComponent.HasInput ? busComponent.InputStartAddress.ToString() : string.Empty,
                        OutputAddress = busComponent.HasOutput ? busComponent.OutputStartAddress.ToString() : string.Empty,
                        InputStartAddress = busComponent.HasInput ? busComponent.InputStartAddress.ToString() : string.Empty,
                        OutputStartAddress = busComponent.HasOutput ? busComponent.OutputStartAddress.ToString() : string.Empty,
                        InputEndAddress = busComponent.HasInput ? busComponent.InputEndAddress.ToString() : string.Empty,
                        OutputEndAddress = busComponent.HasOutput ? busComponent.OutputEndAddress.ToString() : string.Empty,
                        Description = busComponent.ItemData.Configurations.Comment,
                        IsDiagnosticAddress = busComponent.IsDiagnosticAddress,
                        Slot = busComponent.SlotNumber.ToString()
                    };

                    // A CPU takes its name from the device template, and its order info becomes
                    // the device order. Only the last CPU found survives in cpuComponent.
                    var cpu = busComponent as ICmpCpu;
                    if (cpu != null)
                    {
                        cpuComponent = componentPrintData;
                        _printData.DeviceObjectData.Order = cpu.ModulOrderInfo;
                        componentPrintData.Name = _device.ItemData.Definitions.GetValue("templ_name", "value");

                        // The CPU's own interface elements join the PLC list, not the single-slot
                        // list.
                        plcComponents.AddRange(GenerateElementsDocumentation(busComponent));
                    }
                    else
                    {
                        componentPrintData.Name = busComponent.Caption;

                        // The module entry and then its element entries go into one list, which
                        // sorting later reorders by slot.
                        singleSlotsComponents.Add(componentPrintData);
                        singleSlotsComponents.AddRange(GenerateElementsDocumentation(busComponent));
                    }
                }
            }

            // The CPU entry is added before both sorted lists, so it leads the components whatever
            // its slot.
            if (cpuComponent != null)
                _printData.Components.Add(cpuComponent);

            // List.Sort is not stable, so entries with equal slot numbers may change their
            // relative order.
            var subslotComparer = new VPPlcSubSlotComparer();
            plcComponents.Sort(subslotComparer);
            singleSlotsComponents.Sort(subslotComparer);
            _printData.Components.AddRange(plcComponents);
            _printData.Components.AddRange(singleSlotsComponents);
            return true;
        }



        /// <summary>
        /// Collects entries for a bus component's elements in a fixed order: non-virtual Ethernet
        /// CPs, non-virtual fieldbus masters, fieldbus slaves, serial interfaces, then on-board
        /// I/O. An element matching several of these groups gets one entry per group.
        /// </summary>
        private IEnumerable<VPComponentXml> GenerateElementsDocumentation(IVPBusComponent buscomponent)
        {
            var retValue = new List<VPComponentXml>();
            (from m in buscomponent.Elements.OfType<IVPElementCpEthernet>() where !m.IsVirtual select m)
                .ForEach(eth => retValue.Add(GetCpElementConponent(buscomponent, eth, eth.TreeCaption)));

            (from m in buscomponent.Elements.OfType<IVPElementCp>().OfType<IVPIElemFieldbusMaster>() where !m.IsVirtual select m)
                .ForEach(master => retValue.Add(GetCpElementConponent(buscomponent, (IVPElementCp)master, master.FieldbusConfiguration.Subnet.NameOfBussystem)));

            // Unlike the two groups above, slaves and serial interfaces are not filtered by
            // IsVirtual.
            buscomponent.Elements.OfType<IVPElementCp>().OfType<IElemFieldbusSlave>()
                .ForEach(slave => retValue.Add(GetCpElementConponent(buscomponent, (IVPElementCp)slave, slave.FieldbusConfiguration.Subnet.NameOfBussystem)));

            buscomponent.Elements.OfType<IVPElementCp>().OfType<IVPDeviceSerialInterface>()
                .ForEach(master => retValue.Add(GetCpElementConponent(buscomponent, (IVPElementCp)master, master.InterfaceName)));

            // Each on-board element is cast directly to IVPElementIo to read its addresses. A
            // non-zero DiagnosticAddress replaces the input start in the display text, e.g.
            // diagnostic address 500 with one input byte gives "500*".
            retValue.AddRange((from ioElement in buscomponent.Elements.OfType<IVPOnboardElement>()
                let ioData = (IVPElementIo)ioElement
                let cDiagnosticAddress = ioData.DiagnosticAddress != 0
                let inputAddress = cDiagnosticAddress
                    ? ioData.DiagnosticAddress
                    : ioData.InputStartAdress
                select new VPComponentXml
                {
                    // The start and end attributes below keep the raw I/O addresses even when
                    // InputAddress shows the diagnostic address.
                    Name = ioElement.ItemData.Configurations.Name,
                    Order = string.Empty,
                    InterfaceAddressInfo = string.Empty,
                    InputAddress = FormatInputAddressString(ioData.ByteSizeInput, inputAddress, ioData.InputEndAdress, cDiagnosticAddress),
                    OutputAddress = FormatOutputAddressString(ioData.ByteSizeOutput, ioData.OutputStartAdress, ioData.OutputEndAdress),
                    InputStartAddress = $"{ioData.InputStartAdress}",
                    InputEndAddress = $"{ioData.InputEndAdress}",
                    OutputStartAddress = $"{ioData.OutputStartAdress}",
                    OutputEndAddress = $"{ioData.OutputEndAdress}",
                    IsDiagnosticAddress = cDiagnosticAddress,
                    Description = string.Empty,
                    Slot = ioElement.InterfaceDesignation,
                }));

            return retValue;
        }

        /// <summary>
        /// Builds one entry for a communication element, where elementName comes from the caller
        /// (caption, bus system name or interface name).
        /// </summary>
        private static VPComponentXml GetCpElementConponent(IVPBusComponent buscomponent, IVPElementCp elementCp, string elementName)
        {
            // The addresses default to the owning bus component's values, and a diagnostic address
            // replaces the input start.
            var isDiagnosticAddress = buscomponent.IsDiagnosticAddress;
            var inputStartAddress = isDiagnosticAddress ? buscomponent.DiagnosticAddress : buscomponent.InputStartAddress;
            var inputEndAddress = buscomponent.InputEndAddress;
            var outputStartAddress = buscomponent.OutputStartAddress;
            var outputEndAddress = buscomponent.OutputEndAddress;
            var elementSlot = elementCp.InterfaceDesignation;

            // On-board elements use their own addresses, with the end computed as start plus byte
            // size. For example, input 256 with size 4 gives end 260, and size 0 marks the entry
            // as diagnostic.
            if (elementCp.IsOnBoard)
            {
                var onBoardValues = elementCp.OnBoardValues;
                isDiagnosticAddress = onBoardValues.VBusByteSize == 0; // VpByteSize
                inputStartAddress = onBoardValues.VBusInputAdress; // VbInputAdress
                inputEndAddress = onBoardValues.VBusInputAdress + onBoardValues.VBusByteSize;
                outputStartAddress = onBoardValues.VBusOutputAdress; // VbOutputAdress
                outputEndAddress = onBoardValues.VBusOutputAdress + onBoardValues.VBusByteSize;
            }

            // An empty designation falls back to the on-board child slot number, or "0" for an
            // off-board element, so Slot is never empty at this point.
            if (string.IsNullOrEmpty(elementSlot))
                elementSlot = elementCp.IsOnBoard
                    ? elementCp.OnBoardValues.VBusChildSlot.ToString()
                    : "0";

            var printComponent = new VPComponentXml
            {
                Name = elementName,
                InputAddress = GetCpInputAddressRangeAsString(buscomponent, elementCp),
                OutputAddress = GetCpOutputAddressRangeAsString(buscomponent, elementCp),
                InputStartAddress = $"{inputStartAddress}",
                InputEndAddress = $"{inputEndAddress}",
                OutputStartAddress = $"{outputStartAddress}",
                OutputEndAddress = $"{outputEndAddress}",
                IsDiagnosticAddress = isDiagnosticAddress,
                Description = string.Empty,
                Slot = elementSlot,
            };

            // IP Adresse setzen
            if (elementCp is IVPDeviceEthernetInterface)
                printComponent.InterfaceAddressInfo = ((IVPDeviceEthernetInterface)elementCp).IpAddressAsString;
            else if (elementCp is IVPDeviceSerialInterface)
                printComponent.InterfaceAddressInfo = ((IVPDeviceSerialInterface)elementCp).MpiAddress.ToString();

            // InterfaceAddressInfo remains null for CPs that are neither Ethernet nor serial, so
            // that attribute is then omitted.
            return printComponent;
        }

        /// <summary>
        /// For on-board elements, the element's range with size VBusByteSize is used, e.g. start
        /// 100 and size 2 give "100 - 102".
        /// </summary>
        private static string GetCpOutputAddressRangeAsString(IVPBusComponent buscomponent, IVPElementCp elementCp)
        {
            var outputStartAddress = buscomponent.OutputStartAddress;
            var outputEndAddress = buscomponent.OutputEndAddress;
            var byteSizeOutput = buscomponent.ByteSizeOutput;

            if (elementCp.IsOnBoard)
            {
                outputStartAddress = elementCp.OnBoardValues.VBusOutputAdress;
                outputEndAddress = elementCp.OnBoardValues.VBusOutputAdress + elementCp.OnBoardValues.VBusByteSize;
                byteSizeOutput = elementCp.OnBoardValues.VBusByteSize;
            }

            return FormatOutputAddressString(byteSizeOutput, outputStartAddress, outputEndAddress);
        }

        /// <summary>
        /// On-board values override the start, the end and the diagnostic flag, but the byte size
        /// passed on is the bus component's ByteSizeInput in every case.
        /// </summary>
        private static string GetCpInputAddressRangeAsString(IVPBusComponent buscomponent, IVPElementCp elementCp)
        {
            var isDiagnosticAddress = buscomponent.IsDiagnosticAddress;
            var inputStartAddress = isDiagnosticAddress ? buscomponent.DiagnosticAddress : buscomponent.InputStartAddress;
            var inputEndAddress = buscomponent.InputEndAddress;

            if (elementCp.IsOnBoard)
            {
                isDiagnosticAddress = elementCp.OnBoardValues.VBusByteSize == 0; // VpByteSize
                inputStartAddress = elementCp.OnBoardValues.VBusInputAdress; // VbInputAdress
                inputEndAddress = elementCp.OnBoardValues.VBusInputAdress + elementCp.OnBoardValues.VBusByteSize; //  VpByteSize
            }

            return FormatInputAddressString(buscomponent.ByteSizeInput, inputStartAddress, inputEndAddress, isDiagnosticAddress);
        }

        /// <summary>
        /// Size 0 yields empty text, size 1 only the start address, and larger sizes "start - end",
        /// e.g. (4, 20, 23) gives "20 - 23". Negative sizes also take the range form.
        /// </summary>
        private static string FormatOutputAddressString(int byteSizeOutput, int outputStartAddress, int outputEndAddress)
        {
            switch (byteSizeOutput)
            {
                case 0:
                    return string.Empty;
                case 1:
                    return $"{outputStartAddress}";
                default:
                    return $"{outputStartAddress} - {outputEndAddress}";
            }
        }

        /// <summary>
        /// More than one byte gives "start - end". Zero bytes gives empty text unless the address
        /// is diagnostic. Otherwise a diagnostic address shows as start plus the marker ("300*"),
        /// and a non-diagnostic one-byte input shows the end address.
        /// </summary>
        private static string FormatInputAddressString(int byteSizeInput, int inputStartAddress, int inputEndAddress, bool isDiagnostic)
        {
            string inputAddress;

            if(byteSizeInput > 1)
                inputAddress = $"{inputStartAddress} - {inputEndAddress}";
            else if (byteSizeInput == 0 && !isDiagnostic)
                return string.Empty;
            else 
            {
                inputAddress = isDiagnostic
                    ? $"{inputStartAddress}{DiagnosticAddressMarker}"
                    : $"{inputEndAddress}";
            }

            return inputAddress;
        }

        /// <summary>
        /// Invokes a handler registered with the dynamic event manager for this device.
        /// Dispatcher.Invoke runs it on the application's UI thread and blocks until it returns the
        /// image strings.
        /// </summary>
        private IEnumerable<string> GetImageDataForDevice()
        {
            return Application.Current.Dispatcher.Invoke(() => VPDynamicEventManager.Instance.InvokeHandler<IEnumerable<string>>(VPBindingManager.Instance, "{B828893A-800A-48E1-8D8E-7D8D67490BDD}", _device));
        }

        /// <summary>
        /// Orders components by the integer in Slot after skipping one leading X or x, e.g. "X3"
        /// (3) sorts before "12" (12).
        /// </summary>
        private class VPPlcSubSlotComparer : IComparer<VPComponentXml>
        {
            public int Compare(VPComponentXml x, VPComponentXml y)
            {
                // ggf. ist der String mit einem X vorangestellt (VP46x)
                int startPositionX = string.IsNullOrEmpty(x.Slot) ? 0 : x.Slot.ToUpper().StartsWith("X") ? 1 : 0;
                int startPositionY = string.IsNullOrEmpty(y.Slot) ? 0 : y.Slot.ToUpper().StartsWith("X") ? 1 : 0;

                // int.Parse throws on slots that are not plain integers after the prefix, and that
                // exception escapes from List.Sort.
                int xSlot = int.Parse(x.Slot.Substring(startPositionX));
                int ySlot = int.Parse(y.Slot.Substring(startPositionY));

                // Comparing the values rather than subtracting them keeps the sign correct even
                // for slot numbers that lie far apart.
                if (xSlot > ySlot)
                {
                    return 1;
                }
                else if (xSlot < ySlot)
                {
                    return -1;
                }

                return 0;
            }
        }
    }
}
