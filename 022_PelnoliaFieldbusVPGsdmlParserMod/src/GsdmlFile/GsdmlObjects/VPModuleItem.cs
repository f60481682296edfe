/*
 * Builds one module description from its element. Parse reads identity attributes and module info,
 * collects virtual, usable and system-defined submodules and graphics references, then derives IO
 * lengths and a module type from the default submodule in the lowest subslot. Virtual submodules
 * are wrapped with this module as their owner, usable ones are resolved from references through
 * VPGsdmlParserHelper, and system-defined nodes are offered to both the interface and port
 * parsers. DefaultSubModuleItems, keyed by subslot number, is what the IO length step reads, so it
 * must be filled before that step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    public class VPModuleItem : VPGsdmlObject
    {
        public string ModuleId { get; set; }
        public string ModuleIdentNumber { get; set; }

        /// <summary>
        /// A value starting with lowercase 0x is read as hex after dropping the prefix and leading
        /// zeros, so "0x00000021" gives 33. Other text is read as decimal, so "33" gives 33, and
        /// absent or unparsable text gives 0. For "0x0" the stripped hex text is empty, both parses
        /// fail, and the result is 0.
        /// </summary>
        public uint ModuleIdentNumberAsValue
        {
            get
            {
                if (string.IsNullOrEmpty(ModuleIdentNumber))
                {
                    return 0;
                }

                uint iVal = 0;
                if (ModuleIdentNumber.StartsWith("0x"))
                {
                    string hexNumbers = ModuleIdentNumber.Remove(0, 2);
                    while (hexNumbers.StartsWith("0"))
                    {
                        hexNumbers = hexNumbers.Remove(0, 1);
                    }

                    if (uint.TryParse(hexNumbers,
                        System.Globalization.NumberStyles.HexNumber,
                        null,
                        out iVal))
                    {
                        return iVal;
                    }
                }

                if (uint.TryParse(ModuleIdentNumber, out iVal))
                {
                    return iVal;
                }

                return 0;
            }
        }

        public VPGsdmlValueList PhysicalSubslots { get; set; }

        public ushort FieldbusType { get; set; }

        public VPModulInfo ModulInfo { get; set; }

        internal List<VPGraphicItemRef> GraphicsReference { get; set; }

        public EVPModulType ModulType { get; set; }

        public ushort IoLengthInput { get; set; }

        public ushort IoLengthOutput { get; set; }

        public bool IsDiagnosticAddress { get; set; }

        public List<VPSubModuleItemRef> SubModuleItemRefs { get; set; }

        /// <summary>
        /// Assigned by Parse from the usable submodule references; each tuple pairs a subslot
        /// number with its submodule.
        /// </summary>
        public List<Tuple<int, VPSubModuleItem>> SubModuleItems { get; set; }

        /// <summary>
        /// Filters SubModuleItems on each read to the entries fixed or used in a subslot, the same
        /// filter Parse applies when filling DefaultSubModuleItems.
        /// </summary>
        public List<Tuple<int, VPSubModuleItem>> InitialSubModules
        {
            get
            {
                return SubModuleItems.Where(mi => mi.Item2.FixedInSubslot || mi.Item2.UsedInSubslot).ToList();
            }
        }

        public List<IVPSystemDefinedSubmoduleItem> SystemDefinedSubmoduleItems { get; set; }

        /// <summary>
        /// These three lists are created with the object and only appended to in Parse, never
        /// cleared. Each successful Parse therefore adds its entries to whatever is already there.
        /// </summary>
        public List<VPVirtualSubmoduleItem> VirtualSubmoduleItems { get; set; } = new List<VPVirtualSubmoduleItem>();

        public List<Tuple<int, VPSubModuleItem>> UsableSubmoduleItems { get; set; } = new List<Tuple<int, VPSubModuleItem>>();

        public List<Tuple<int, VPSubmoduleItemBase>> DefaultSubModuleItems { get; set; } = new List<Tuple<int, VPSubmoduleItemBase>>();

        public bool IsMandatory { get; set; }

        public VPModuleItem(VPGsdmlFile owner) : base(owner)
        {
            // Set after the base constructor's Parse call, which returns early because RootObject
            // is still null. It remains the module type when Parse finds no IO data.
            ModulType = EVPModulType.NoDataModule;
        }

        public override bool Parse()
        {
            if (!base.Parse())
            {
                return false;
            }

            if (RootObject == null)
            {
                return false;
            }

            ModuleId = GetAttribute(RootObject, "ID");
            ModuleIdentNumber = GetAttribute(RootObject, "ModuleIdentNumber");
            PhysicalSubslots = new VPGsdmlValueList(GetAttribute(RootObject, "PhysicalSubslots"));
            FieldbusType = GetAttributeAsUint16(RootObject, "FieldbusType");

            ModulInfo = new VPModulInfo(OwnerGsdmlFile);
            ModulInfo.RootObject = SelectElement(RootObject, "ModuleInfo");
            ModulInfo.Parse();

            // VirtualSubmoduleLists handling
            foreach (XElement node in SelectRootNodes("VirtualSubmoduleList"))
            {
                // Each virtual submodule gets this module as a second owner argument; its Parse
                // result is not checked.
                VPVirtualSubmoduleItem virtualModuleItem = new VPVirtualSubmoduleItem(OwnerGsdmlFile, this)
                {
                    RootObject = node
                };
                virtualModuleItem.Parse();
                VirtualSubmoduleItems.Add(virtualModuleItem);
            }

            // Adds one default entry per subslot in each virtual submodule's FixedInSubslotsList,
            // so a submodule fixed in subslots 1 and 2 appears twice.
            VirtualSubmoduleItems.ForEach(t =>
            {
                t.FixedInSubslotsList.ForEach(r =>
                {
                    DefaultSubModuleItems.Add(new Tuple<int, VPSubmoduleItemBase>(r, t));
                });
            });


            // Parse der gesammelten "UseableSubmoduleItem"s
            SubModuleItemRefs = new List<VPSubModuleItemRef>();
            foreach (XElement node in SelectRootNodes("UseableSubmodules"))
            {
                VPSubModuleItemRef subModuleItemRef = new VPSubModuleItemRef(OwnerGsdmlFile) { RootObject = node };
                subModuleItemRef.Parse();

                SubModuleItemRefs.Add(subModuleItemRef);
            }

            // Transfer SubmoduleItemRefs to SubModuleItem
            SubModuleItems = VPGsdmlParserHelper.CreateDefaultSubModuleEntries(SubModuleItemRefs);

            // Defaultitems füllen
            UsableSubmoduleItems.AddRange(SubModuleItems);

            // Usable submodules join the defaults only when they are fixed or used in a subslot.
            // They are added after the virtual ones, which decides the pick below when both share
            // the lowest subslot.
            SubModuleItems
                .Where(i => i.Item2.FixedInSubslot || i.Item2.UsedInSubslot)
                .ToList()
                .ForEach(t =>
            {
                DefaultSubModuleItems.Add(new Tuple<int, VPSubmoduleItemBase>(t.Item1, t.Item2));
            });

            // Parse der gesammelten "SystemDefinedSubmoduleList"s
            SystemDefinedSubmoduleItems = new List<IVPSystemDefinedSubmoduleItem>();
            // Every child is offered to both parsers. The interface parser accepts only
            // InterfaceSubmoduleItem elements; whether the port parser accepts a node is decided
            // in its own Parse.
            foreach (XElement node in SelectRootNodes("SystemDefinedSubmoduleList"))
            {
                // InterfaceSubmodul
                VPInterfaceSubmoduleItem interSubModuleItem = new VPInterfaceSubmoduleItem(OwnerGsdmlFile) { RootObject = node };
                if (interSubModuleItem.Parse())
                {
                    SystemDefinedSubmoduleItems.Add(interSubModuleItem);
                }

                // PortSubmodul
                VPPortSubmoduleItemBuiltIn portSubmoduleItem = new VPPortSubmoduleItemBuiltIn(OwnerGsdmlFile) { RootObject = node };
                if (portSubmoduleItem.Parse())
                {
                    SystemDefinedSubmoduleItems.Add(portSubmoduleItem);
                }
            }

            // Parse der gesammelten "Graphics"
            GraphicsReference = new List<VPGraphicItemRef>();
            // Each child of the first Graphics descendant becomes a graphics reference, whether or
            // not its Parse succeeds.
            foreach (XElement node in SelectRootNodes("Graphics"))
            {
                VPGraphicItemRef graphicItemRef = new VPGraphicItemRef(OwnerGsdmlFile) { RootObject = node };
                graphicItemRef.Parse();

                GraphicsReference.Add(graphicItemRef);
            }

            IoLengthInput = 0;
            IoLengthOutput = 0;
            // Any exception in this block is caught and discarded. The lengths and ModulType stay
            // as far as they were set, and Parse still returns true.
            try
            {
                // Wir gehen davon aus, dass jedes SubModul eine gleiche IO-Länge hat
                VPSubmoduleItemBase defaultSubModuleItem = DefaultSubModuleItems.Any() ? DefaultSubModuleItems.First(s => s.Item1 == DefaultSubModuleItems.Min(m => m.Item1))?.Item2 : null;
                // The chosen item is the first default entry whose subslot equals the lowest
                // subslot number. With entries (2, A), (1, B), (1, C) it is B. With no defaults it
                // is null, and both lengths stay 0.
                if (defaultSubModuleItem != null)
                {
                    // A length counts only when the submodule reports IO data in that direction.
                    // Because both lengths were reset to 0 above, any positive value is taken.
                    if (defaultSubModuleItem.HasInputIoData() && defaultSubModuleItem.InputIoDataLength > IoLengthInput)
                    {
                        IoLengthInput = defaultSubModuleItem.InputIoDataLength;
                    }

                    if (defaultSubModuleItem.HasOutputIoData() && defaultSubModuleItem.OutputIoDataLength > IoLengthOutput)
                    {
                        IoLengthOutput = defaultSubModuleItem.OutputIoDataLength;
                    }

                    IsDiagnosticAddress = defaultSubModuleItem.IoData.IsDiagnosticAddress;
                }

                // The module type follows from the two lengths: input only gives InputModule,
                // output only gives OutputModule, both give InOutputModule, and neither gives
                // NoDataModule. For example, 4 input bytes and no output give InputModule.
                if (IoLengthInput == 0 && IoLengthOutput == 0)
                {
                    ModulType = EVPModulType.NoDataModule;
                }
                else if (IoLengthInput > 0 && IoLengthOutput == 0)
                {
                    ModulType = EVPModulType.InputModule;
                }
                else if (IoLengthOutput > 0 && IoLengthInput == 0)
                {
                    ModulType = EVPModulType.OutputModule;
                }
                else if (IoLengthInput > 0 && IoLengthOutput > 0)
                {
                    ModulType = EVPModulType.InOutputModule;
                }
            }
            catch (Exception)
            {
            }

            return true;
        }
    }
}
