/*
 * Tracks which byte addresses of one input or output address image are taken, storing one entry
 * per occupied byte in a sorted dictionary keyed by address. Components either keep the addresses
 * they already carry (DoAppend, reached through the AppendNewComponent overloads) or get the next
 * free address from CalculateNextFreeAdress via AppendNewComponentAndCalcAdress, which writes the
 * result back into the component. Multi-byte blocks are searched upward on even addresses.
 * One-byte diagnostic addresses are searched downward from just below StartDiagnosticaddress.
 * Limits and the CPU come from OwnerAdressManager, which must be set before any search, and
 * removal drops every byte entry of a component or element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.S7System.S7Configuration.Language;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.CpuComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPObjects.VPModuls;

namespace Pelnolia.S7System.S7Configuration.Implementations
{
    public class VPAdressImage
    {
        /// <summary>
        /// Supplies the area sizes InputAddressArea and OutputAddressArea, the process image sizes
        /// PAESize and PAASize, and the CPU used for error text and the default diagnostic start;
        /// the searches dereference it without a null check.
        /// </summary>
        public IVPAddressManager OwnerAdressManager { get; set; }
        /// <summary>
        /// Selects which limits and component fields are used: Input and Diagnostic share the input
        /// limits in the bound checks, anything else uses the output limits, while DoAppend acts
        /// only on Input and Output.
        /// </summary>
        public EVPAccessType AdressImageType { get; set; }
        public uint StartAdress { get; set; }
        public uint EndAdress { get; set; }
        public uint ImageSize { get; set; }
        /// <summary>
        /// Diagnostic addresses are handed out downward starting one below this value, e.g. 1024
        /// gives 1023, then 1022 if 1023 is taken.
        /// </summary>
        public uint StartDiagnosticaddress { get; set; }
        /// <summary>
        /// One entry per occupied byte, keyed by that byte's address; a 4-byte block at 8 puts
        /// entries under 8, 9, 10 and 11 that all carry the block's start and sizes. Adding an
        /// existing key throws, which is why DoAppend checks Keys first.
        /// </summary>
        public SortedDictionary<uint, VPAdressImageEntry> AdressImageEntries { get; }

        public VPAdressImage()
        {
            AdressImageEntries = new SortedDictionary<uint, VPAdressImageEntry>();
        }

        public bool ContainsAddress(uint startAdress, uint endAdress)
        {
            // True if any key lies in the half-open range from startAdress up to endAdress, e.g.
            // start 4 and end 6 test keys 4 and 5; when endAdress equals startAdress the range is
            // empty and only the equality test can match.
            return AdressImageEntries.Keys.Any(key => key == startAdress || (key >= startAdress && key <= endAdress - 1));
        }

        /// <summary>
        /// Looks at keys from startAdress through endAdress inclusive and reports the first entry
        /// owned by someone else through failEntry: with an element given, a different element or
        /// the same element on another fieldbus conflicts; without one, a different component or a
        /// found entry that has an element conflicts. Returns false when every overlapping entry
        /// belongs to the caller, leaving failEntry untouched.
        /// </summary>
        internal bool ContainsAddress(int startAdress, int endAdress, IVPAddressImageEntry entry, ref IVPAddressImageEntry failEntry)
        {
            var retVal = false;
            var resEntries = AdressImageEntries.Keys.Where(key => key == startAdress || (key >= startAdress && key <= endAdress - 1) || key == endAdress).Select(key => AdressImageEntries[key]);
            foreach (var e in resEntries)
            {
                if (entry.Element != null && e.Element != entry.Element)
                {
                    failEntry = e;
                    return true;
                }
                else if (entry.Element != null && e.Element == entry.Element && e.Fieldbus != entry.Fieldbus)
                {
                    failEntry = e;
                    return true;
                }
                else if (entry.Element == null)
                {
                    if (e.Component != entry.Component || (e.Component == entry.Component && e.Element != entry.Element))
                    {
                        failEntry = e;
                        return true;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Places a component at a computed free address and records it; a component with no bytes
        /// in this image, or with isOnlyDiagnosticAddress set, gets a one-byte diagnostic address
        /// instead.
        /// </summary>
        internal void AppendNewComponentAndCalcAdress(int defaultAdress, IVPBusComponent component, bool isOnlyDiagnosticAddress = false)
        {
            // Diagnostiksteckplätze interessieren uns hier nicht.
            if (component.IsEmpty)
            {
                return;
            }

            // The first component in an empty image needs no search, so defaultAdress is taken as
            // is; with zero bytes in this image nothing is recorded and no diagnostic address is
            // assigned.
            if (AdressImageEntries.Count == 0)
            {
                if (AdressImageType == EVPAccessType.Input)
                {
                    component.InputStartAddress = defaultAdress;

                    for (var i = 0; i < component.ByteSizeInput; i++)
                    {
                        // Entries here take their end from the component's own InputEndAddress,
                        // unlike the searched path below, which stores start plus byte count.
                        AdressImageEntries.Add((uint)(component.InputStartAddress + i), new VPAdressImageEntry
                        {
                            Component = component,
                            StartAdress = (uint)component.InputStartAddress,
                            EndAdress = (uint)component.InputEndAddress,
                            ByteSize = (uint)component.ByteSizeInput,
                            BitSize = (uint)component.BitSizeInput
                        });
                    }
                    return;
                }
                if (AdressImageType == EVPAccessType.Output)
                {
                    component.OutputStartAddress = defaultAdress;
                    for (var i = 0; i < component.ByteSizeOutput; i++)
                    {
                        AdressImageEntries.Add((uint)(component.OutputStartAddress + i), new VPAdressImageEntry
                        {
                            Component = component,
                            StartAdress = (uint)component.OutputStartAddress,
                            EndAdress = (uint)component.OutputEndAddress,
                            ByteSize = (uint)component.ByteSizeOutput,
                            BitSize = (uint)component.BitSizeOutput
                        });
                    }
                }
                return;
            }

            var startAddress = (uint)defaultAdress;
            var byteSize = (uint)component.ByteSizeInput;

            if (AdressImageType == EVPAccessType.Output)
            {
                byteSize = (uint)component.ByteSizeOutput;
            }

            // Forces the diagnostic path even for a component that has data bytes.
            if (isOnlyDiagnosticAddress)
            {
                byteSize = 0;
            }

            var isDiagnosticAddress = false;

            // Wenn es keine Bytes gibt, dann muss der Diagnosteintrag behandelt werden.
            if (byteSize == 0)
            {
                isDiagnosticAddress = true;
                // A diagnostic address always occupies exactly one byte.
                byteSize = 1;

                // Without a requested address the search starts at the last byte of the CPU's
                // input area, e.g. InputAddressArea 2048 gives 2047; if no CPU component is found,
                // 0 is passed on and CalculateNextFreeAdress falls back to StartDiagnosticaddress
                // - 1.
                if (startAddress == 0)
                {
                    var cpu = OwnerAdressManager.CpuDevice.Components.FirstOrDefault(c => c.GetType() == typeof(VPComponentCpu) || c.GetType() == typeof(VPComponentCpuMaster));
                    if (cpu != null)
                    {
                        startAddress = ((VPComponentCpu)cpu).TechnicalParameters.InputAddressArea - byteSize;
                    }
                }
            }

            // If the search gave up, the returned address is free but may lie out of bounds; that
            // case has already been reported as critical.
            startAddress = CalculateNextFreeAdress(byteSize, isDiagnosticAddress, startAddress);

            if (AdressImageType == EVPAccessType.Input)
            {
                // Normale Adresse.
                if (!isDiagnosticAddress)
                {
                    component.InputStartAddress = (int)startAddress;
                }
                // Diagnostikadresse.
                else
                {
                    // A diagnostic address leaves InputStartAddress unchanged.
                    component.DiagnosticAddress = (int)startAddress;
                }

                for (var i = 0; i < byteSize; i++)
                {
                    // ByteSize and BitSize are copied from the component, so the diagnostic entry
                    // of a component without input bytes records ByteSize 0 while EndAdress is
                    // start plus one.
                    AdressImageEntries.Add((uint)(startAddress + i), new VPAdressImageEntry
                    {
                        Component = component,
                        StartAdress = startAddress,
                        EndAdress = (startAddress + byteSize),
                        ByteSize = (uint)component.ByteSizeInput,
                        BitSize = (uint)component.BitSizeInput
                    });
                }
            }
            else if (AdressImageType == EVPAccessType.Output)
            {
                // The output branch has no diagnostic case: the address goes to OutputStartAddress
                // and the loop runs ByteSizeOutput times, so a component with no output bytes
                // records nothing.
                component.OutputStartAddress = (int)startAddress;

                for (var i = 0; i < component.ByteSizeOutput; i++)
                {
                    AdressImageEntries.Add((uint)(component.OutputStartAddress + i), new VPAdressImageEntry
                    {
                        Component = component,
                        StartAdress = (uint)component.OutputStartAddress,
                        EndAdress = (uint)component.OutputEndAddress,
                        ByteSize = (uint)component.ByteSizeOutput,
                        BitSize = (uint)component.BitSizeOutput
                    });
                }
            }
        }

        /// <summary>
        /// True when the block straddles the process image size: it starts below PAESize (or
        /// PAASize) and its last byte lies at or beyond it. With PAESize 128, start 127 and 2 bytes
        /// end at 128 and cross; start 128 does not, since it starts outside.
        /// </summary>
        private bool CrossesImageBoundary(uint startAdress, uint byteSize)
        {
            // Weitere Betrachtung der Steckplätze für Bytezugriffe.
            if (AdressImageType == EVPAccessType.Input || AdressImageType == EVPAccessType.Diagnostic)
            {
                if (startAdress < OwnerAdressManager.PAESize && startAdress + byteSize - 1 >= OwnerAdressManager.PAESize)
                {
                    return true;
                }
            }
            else if (AdressImageType == EVPAccessType.Output)
            {
                if (startAdress < OwnerAdressManager.PAASize && startAdress + byteSize - 1 >= OwnerAdressManager.PAASize)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when the block's last byte lies inside the address area, e.g. area 1024: start 1022
        /// with 2 bytes ends at 1023 and fits, start 1023 with 2 bytes does not.
        /// </summary>
        private bool AddressInsideBounds(uint startAdress, uint byteSize)
        {
            if (AdressImageType == EVPAccessType.Input || AdressImageType == EVPAccessType.Diagnostic)
            {
                return startAdress + byteSize - 1 < OwnerAdressManager.InputAddressArea;
            }
            else
            {
                return startAdress + byteSize - 1 < OwnerAdressManager.OutputAddressArea;
            }
        }

        /// <summary>
        /// Steps one address down, wrapping from 0 to the last address of the area so a downward
        /// search can cover the whole area.
        /// </summary>
        private uint DecrementAdressInsideAdressArea(uint startAdress)
        {
            if (startAdress > 0)
            {
                return --startAdress;
            }

            // Brauchen wir nur bei Diagnoseadressen, da hier letzter interessanter Fall quasi am Beginn liegt.
            if (AdressImageType == EVPAccessType.Input || AdressImageType == EVPAccessType.Diagnostic)
            {
                return OwnerAdressManager.InputAddressArea - 1;
            }
            else
            {
                return OwnerAdressManager.OutputAddressArea - 1;
            }
        }

        /// <summary>
        /// Same test as AddressInsideBounds, written as start plus size not exceeding the area; the
        /// upward search uses it to notice it has run past the end.
        /// </summary>
        private bool IsStartAddressInValidAddressRange(uint startAdress, uint byteSize)
        {
            if (AdressImageType == EVPAccessType.Input || AdressImageType == EVPAccessType.Diagnostic)
            {
                // The block may end at the last byte of the input area.
                return startAdress + byteSize <= OwnerAdressManager.InputAddressArea;
            }
            if (startAdress + byteSize <= OwnerAdressManager.OutputAddressArea)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Searches for a free block of byteSize bytes from startAdress, looping while the block
        /// overlaps an entry or, until the search gives up, while it leaves the area or crosses the
        /// process image size. Example, 2 bytes from 0 with keys 0 to 3 taken: 0 is taken, 1 is odd
        /// so 2 is tried, 2 is taken, 3 is skipped, 4 is free and returned.
        /// </summary>
        internal uint CalculateNextFreeAdress(uint byteSize, bool isDiagnosticAddress, uint startAdress = 0)
        {
            if (isDiagnosticAddress)
            {
                // Diagnostic searches ignore byteSize and begin at the requested address or one
                // below StartDiagnosticaddress.
                startAdress = startAdress > 0 ? startAdress : StartDiagnosticaddress - 1;
                byteSize = 1;
            }
            var endAdress = startAdress + byteSize;

            // Endlosschleifensicherung. Wenn die Adresse komplett durchlaufen wurde reicht das, dann spätstens hat man über alle startadressen iteriert.
            var startAddressHasCompleteCircle = startAdress;
            // Cleared after giving up, after which only overlap keeps the loop going, so the
            // result is free but may break the bounds.
            var isValidStartAdress = true;

            while (ContainsAddress(startAdress, endAdress) || (isValidStartAdress && (!AddressInsideBounds(startAdress, byteSize) || CrossesImageBoundary(startAdress, byteSize))))
            {
                var endIterations = false;

                if (isDiagnosticAddress)
                {
                    // Reaching the starting address again means every address of the area was
                    // tried downward.
                    startAdress = DecrementAdressInsideAdressArea(startAdress);
                    endIterations = (startAdress == startAddressHasCompleteCircle);
                }
                else
                {
                    startAdress++;
                    // The upward search gives up when the block would no longer fit in the area.
                    endIterations = (!IsStartAddressInValidAddressRange(startAdress, byteSize)) || (startAdress == startAddressHasCompleteCircle);

                    // Wort- Doppelwort- und Offsetausrichtung beachten.
                    if (byteSize > 1 && Math.Abs(Math.IEEERemainder(startAdress, 2)) > 0)
                    {
                        startAdress++;
                        endIterations = (!IsStartAddressInValidAddressRange(startAdress, byteSize)) || (startAdress == startAddressHasCompleteCircle);
                    }
                }

                endAdress = startAdress + byteSize;

                // Giving up builds a critical VPSystemException and calls Flush on it instead of
                // throwing, naming the CPU component, else the CPU device, else the address.
                if (endIterations)
                {
                    var vpLanguageManager = VPS7SystemConfigurationLanguageManager.Instance;

                    var name = (OwnerAdressManager.CpuComponent as global::Pelnolia.VPSystem.VPObjects.VPActionObjects.IVPTreeItem)?.TreeCaption ?? OwnerAdressManager.CpuDevice?.TreeCaption ?? startAdress.ToString();
                    var msg = string.Format(vpLanguageManager.GetText(22007187, "Für die Komponente '{0}' konnte kein gültiger Adressbereich generiert werden. Bitte die Konfiguration prüfen und das Problem manuell beheben."), name);
                    var exc = new VPSystemException(this, "::AppendNewComponentAndCalcAdress", msg);

                    exc.Type = EVPErrorTypes.Critical;
                    exc.Flush();
                    isValidStartAdress = false;
                }
            }

            return startAdress;
        }

        /// <summary>
        /// Returns the highest free address at or below StartDiagnosticaddress - 1 and writes it
        /// back through the ref; a request of 0 or above that limit is replaced by the limit, e.g.
        /// limit 1024 and request 0 give 1023, or 1022 if 1023 is taken. The return value equals
        /// the ref value, so callers' entries get EndAdress equal to StartAdress.
        /// </summary>
        private uint CalcNewDiagnosticAddress(ref uint startaddress)
        {
            if (startaddress > StartDiagnosticaddress - 1 || startaddress == 0)
            {
                startaddress = StartDiagnosticaddress - 1;
            }

            var endAdress = startaddress + 1;

            if (ContainsAddress(startaddress, endAdress))
            {
                var startaddressFounded = false;

                while (!startaddressFounded)
                {
                    startaddress--;
                    endAdress = startaddress + 1;
                    startaddressFounded = !(ContainsAddress(startaddress, endAdress));
                }
            }

            return startaddress;
        }

        /// <summary>
        /// Reserves one diagnostic byte for a CP element, starting from its VBusInputAdress and
        /// storing the chosen address back there; the entry is tagged with the element so
        /// RemoveElement finds it.
        /// </summary>
        internal void AppendNewComponent(IVPComponent component, IVPElementCp elementCp)
        {
            var diagAdress = (uint)elementCp.OnBoardValues.VBusInputAdress;
            var endDiagAddress = CalcNewDiagnosticAddress(ref diagAdress);
            elementCp.OnBoardValues.VBusInputAdress = (int)diagAdress;

            AdressImageEntries.Add(diagAdress, new VPAdressImageEntry
            {
                Component = component,
                Element = elementCp,
                StartAdress = diagAdress,
                EndAdress = endDiagAddress,
                ByteSize = 1,
                BitSize = 8
            });
        }

        /// <summary>
        /// Same as the overload above, but the start comes from and goes back to the fieldbus
        /// configuration's DiagnosticAddress, and the entry also carries the fieldbus, so each
        /// fieldbus of one element holds its own address.
        /// </summary>
        internal void AppendNewComponent(IVPComponent component, IVPElementCp elementCp, IVPFieldbusConfiguration fieldbusConfiguration)
        {
            var diagAdress = (uint)fieldbusConfiguration.DiagnosticAddress;
            var endDiagAddress = CalcNewDiagnosticAddress(ref diagAdress);
            fieldbusConfiguration.DiagnosticAddress = (int)diagAdress;

            AdressImageEntries.Add(diagAdress, new VPAdressImageEntry
            {
                Component = component,
                Element = elementCp,
                Fieldbus = fieldbusConfiguration,
                StartAdress = diagAdress,
                EndAdress = endDiagAddress,
                ByteSize = 1,
                BitSize = 8
            });
        }

        /// <summary>
        /// Records an IO element's addresses as they stand, without searching, and writes back the
        /// diagnostic address that DoAppend may have chosen.
        /// </summary>
        internal void AppendNewComponent(IVPBusComponent component, IVPElementIo elemIo)
        {
            int diagnosticAddress = elemIo.DiagnosticAddress;
            this.DoAppend(elemIo.ByteSizeInput, elemIo.BitSizeInput, 
                elemIo.InputStartAdress, elemIo.InputEndAdress, elemIo.ByteSizeOutput, elemIo.BitSizeOutput, 
                elemIo.OutputStartAdress, elemIo.OutputEndAdress, ref diagnosticAddress, component, elemIo);
            elemIo.DiagnosticAddress = diagnosticAddress;
        }

        /// <summary>
        /// Records a bus component's own addresses; empty slots are skipped before DoAppend so they
        /// take no address.
        /// </summary>
        internal void AppendNewComponent(IVPBusComponent component, bool isOnlyDiagnosticAddress = false)
        {
            if (component.IsEmpty)
            {
                return;
            }

            int diagnosticAddress = component.DiagnosticAddress;
            this.DoAppend(component.ByteSizeInput, component.BitSizeInput, 
                component.InputStartAddress, component.InputEndAddress, component.ByteSizeOutput, component.BitSizeOutput, 
                component.OutputStartAddress, component.OutputEndAddress, ref diagnosticAddress, component, null, isOnlyDiagnosticAddress);
            component.DiagnosticAddress = diagnosticAddress;
        }

        /// <summary>
        /// Records the given addresses byte by byte without searching, except for FIL components
        /// and occupied diagnostic bytes, which go through AppendNewComponentAndCalcAdress. Image
        /// types other than Input and Output add nothing.
        /// </summary>
        private void DoAppend(int byteSizeInput, 
            int bitSizeInput, 
            int inputStartAdress, 
            int inputEndAdress, 
            int byteSizeOutput, 
            int bitSizeOutput, 
            int outputStartAdress, 
            int outputEndAdress,
            ref int diagnosticAddress, 
            IVPBusComponent component = null, 
            IVPElement element = null, 
            bool isOnlyDiagnosticAddress = false)
        {
            var ioElement = element as IVPElementIo;
            switch (AdressImageType)
            {
                // FIL components take the calculated path. Their diagnostic address is set to the
                // calculated input start, or to the calculated diagnostic address without input bytes.
                case EVPAccessType.Input:
                    if (component != null && component.BusComponentType == EVPBusComponentType.FIL)
                    {
                        // On an empty image a FIL component without input bytes only gets
                        // InputStartAddress set, so that value, not DiagnosticAddress, is
                        // reported.
                        var wasEmpty = AdressImageEntries.Count == 0;
                        AppendNewComponentAndCalcAdress(inputStartAdress, component);
                        diagnosticAddress = component.ByteSizeInput == 0 && !wasEmpty ? component.DiagnosticAddress : component.InputStartAddress;
                        return;
                    }

                    var byteSize = byteSizeInput;
                    var startAdress = inputStartAdress;
                    var endAdress = inputEndAdress;
                    var isDiagostic = false;

                    // Falls es keine Bytes gibt, dann muss der Diagnosteintrag behandelt werden.
                    if (byteSize == 0)
                    {
                        isDiagostic = true;
                        byteSize = 1;

                        // A component that carries its own input start keeps it as its one
                        // diagnostic byte; an IO element or a start of 0 or less uses
                        // diagnosticAddress, which defaults to StartDiagnosticaddress - 1 when it
                        // is 0.
                        if (startAdress <= 0 || ioElement != null)
                        {
                            if (diagnosticAddress == 0)
                            {
                                diagnosticAddress = (int)StartDiagnosticaddress - 1;
                            }

                            startAdress = diagnosticAddress;
                            endAdress = startAdress + 1;
                        }
                    }

                    // Uses the component's stored diagnostic address as a single byte; isDiagostic
                    // stays false here unless there were no input bytes, so an occupied byte is
                    // then only checked, not moved.
                    if (isOnlyDiagnosticAddress && component != null)
                    {
                        startAdress = component.DiagnosticAddress;
                        endAdress = startAdress + 1;
                        byteSize = 1;
                    }

                    for (var i = 0; i < byteSize; i++)
                    {
                        var newKey = (uint)(startAdress + i);

                        if (!AdressImageEntries.Keys.Contains(newKey))
                        {
                            AdressImageEntries.Add(newKey, new VPAdressImageEntry
                            {
                                Component = component,
                                Element = element,
                                StartAdress = (uint)startAdress,
                                EndAdress = (uint)endAdress,
                                ByteSize = (uint)byteSizeInput,
                                BitSize = (uint)bitSizeInput
                            });
                            // An IO element without input bytes keeps its diagnostic byte as its
                            // InputStartAdress.
                            if (isDiagostic && ioElement != null)
                            {
                                ioElement.InputStartAdress = startAdress;
                            }
                        }
                        else if (isDiagostic)
                        {
                            // A taken diagnostic byte is moved: the search restarts at the
                            // component's own diagnostic address if it lies above 0 and below
                            // StartDiagnosticaddress, else one below StartDiagnosticaddress, and
                            // the outcome is read back from component.DiagnosticAddress.
                            if (component.DiagnosticAddress > 0 && component.DiagnosticAddress < StartDiagnosticaddress)
                            {
                                AppendNewComponentAndCalcAdress(component.DiagnosticAddress, component);
                            }
                            else
                            {
                                AppendNewComponentAndCalcAdress((int)StartDiagnosticaddress - 1, component);
                            }

                            diagnosticAddress = component.DiagnosticAddress;
                        }
                        else
                        {
                            // check if the address area is already used
                            var val = AdressImageEntries[newKey];

                            // A byte already held by the same component, or by the same IO
                            // element, is a repeat and is not reported.
                            if (val.Component != component && (ioElement == null || val.Element != ioElement))
                            {
                                VPLoggingFunctions.Error(this, $"Input Adresse {newKey} ist doppelt vergeben!");
                            }
                        }
                    }
                    break;
                case EVPAccessType.Output:
                    if (component != null && component.BusComponentType == EVPBusComponentType.FIL)
                    {
                        AppendNewComponentAndCalcAdress(outputStartAdress, component);
                        return;
                    }

                    // Output addresses are recorded as given; any byte already present is logged
                    // whoever holds it, and keeps its earlier entry.
                    for (var i = 0; i < byteSizeOutput; i++)
                    {
                        var newKey = (uint)(outputStartAdress + i);

                        if (!AdressImageEntries.Keys.Contains(newKey))
                        {
                            AdressImageEntries.Add(newKey, new VPAdressImageEntry
                            {
                                Component = component,
                                Element = element,
                                StartAdress = (uint)outputStartAdress,
                                EndAdress = (uint)outputEndAdress,
                                ByteSize = (uint)byteSizeOutput,
                                BitSize = (uint)bitSizeOutput
                            });
                        }
                        else
                        {
                            VPLoggingFunctions.Error(this, $"Output Adresse {newKey} ist doppelt vergeben!");
                        }
                    }
                    break;
            }
        }

        internal void RemoveComponent(IVPBusComponent component)
        {
            if (AdressImageEntries == null)
            {
                return;
            }
            if (AdressImageEntries.Values.All(e => e.Component != component))
            {
                return;
            }

            // Keys are collected into a list first, since removing from the SortedDictionary while
            // enumerating it would throw.
            var toBeRemoved = AdressImageEntries.Where(e => e.Value.Component == component).Select(k => k.Key).ToList();

            foreach (var k in toBeRemoved)
            {
                AdressImageEntries.Remove(k);
            }
        }

        internal void RemoveElement(IVPElement element, IVPFieldbusConfiguration fieldbus = null)
        {
            if (AdressImageEntries == null)
            {
                return;
            }
            // The early exit needs every entry to differ in both element and fieldbus, while
            // removal needs both to match; with fieldbus null only entries without a fieldbus go,
            // so an element's per-fieldbus entries stay.
            if (AdressImageEntries.Values.All(e => e.Element != element && e.Fieldbus != fieldbus))
            {
                return;
            }

            var toBeRemoved = AdressImageEntries.Where(e => e.Value.Element == element && e.Value.Fieldbus == fieldbus).Select(k => k.Key).ToList();

            foreach (var k in toBeRemoved)
            {
                AdressImageEntries.Remove(k);
            }
        }
    }
}
