/*
 * Reads one device access point element of a GSDML device description into typed properties:
 * scalar attributes first, then the slot lists, then the child objects. Parse expects RootObject
 * to be set by the caller. Each child object (module info, subslots, IO config data, module and
 * submodule references, virtual and system-defined submodules, graphics) receives the same owning
 * file and is parsed in turn. DefaultModuleItems and DefaultSubModuleItems are derived from those
 * children, so the steps must run in their present order. The slot setters depend on each other:
 * FixedInSlotsList must be set before AllowedInSlots so that the fixed slots get merged into the
 * allowed set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
	public class VPDeviceAccessPointItem: VPGsdmlObject
	{
		#region VPGsdmlObject

		/// <summary>
		/// Returns false if the base parse fails or RootObject is missing; otherwise it returns
		/// true. The results of child Parse calls are not inspected, except for the system-defined
		/// submodules.
		/// </summary>
		public override bool Parse()
		{
			if (!base.Parse())
				return false;

			if (this.RootObject == null)
				return false;

			this.Id = GetAttribute(this.RootObject, "ID");
			this.MinDeviceInterval = GetAttributeAsUint16(this.RootObject, "MinDeviceInterval");
			this.ObjectUuidLocalIndex = GetAttributeAsUint16(this.RootObject, "ObjectUUID_LocalIndex");
			this.DeviceType = GetAttribute(this.RootObject, "DNS_CompatibleName");
			this.ModuleIdentNumberTxt = GetAttribute(this.RootObject, "ModuleIdentNumber");
			// The same attribute is kept twice, as raw text and as a number.
			this.ModuleIdentNumber = GetAttributeAsUint32(this.RootObject, "ModuleIdentNumber");
			
			// Goes through the PnIoVersion setter, which replaces any value outside
			// AllowedPnIoVersions with the highest listed version.
			this.PnIoVersion = GetAttribute(this.RootObject, "PNIO_Version");

			this.IsMultipleWriteSupported = GetAttributeAsBool(this.RootObject, "MultipleWriteSupported");
			var addressAssignment = GetAttribute(this.RootObject, "AddressAssignment");
			// Equals here is ordinal and case-sensitive, so only the exact text "LOCAL" gives 5.
			// "Local", "DHCP" or an empty value all give 0.
			if (!string.IsNullOrEmpty(addressAssignment) && addressAssignment.Equals("LOCAL"))//allowed values next to "DHCP" for local address assignment according to spec. are "LOCAL" and "Implicit"
				this.AddressAssignment = 5; //DHCP protocol 5 - own value, not available in GSDML
			else
				this.AddressAssignment = 0; //Automatic = Local Address assignment 0

			if (HasAttribute(this.RootObject, "ParameterizationSpeedupSupported"))
				this.ParameterizationSpeedupSupported = GetAttributeAsBool(this.RootObject, "ParameterizationSpeedupSupported");
			else
				this.ParameterizationSpeedupSupported = false;

			if (HasAttribute(this.RootObject, "PowerOnToCommReady"))
				this.PowerOnToCommReady = GetAttributeAsUint32(this.RootObject, "PowerOnToCommReady");
			else
				this.PowerOnToCommReady = 0;

			// MaxSupportedRecordSize never drops below 4068. For example, 2000 becomes 4068 while
			// 8192 is kept, and a missing attribute also gives 4068.
			if (HasAttribute(this.RootObject, "MaxSupportedRecordSize"))
			{
				this.MaxSupportedRecordSize = GetAttributeAsUint32(this.RootObject, "MaxSupportedRecordSize");
				if (this.MaxSupportedRecordSize < 4068)
					this.MaxSupportedRecordSize = 4068;
			}
			else
				this.MaxSupportedRecordSize = 4068;

			PhysicalSlots = new VPGsdmlValueList(GetAttribute(this.RootObject, "PhysicalSlots"));
			// FixedInSlotsList has to be assigned before AllowedInSlots, because the
			// AllowedInSlots setter merges the fixed slots into the allowed list. Without the
			// attribute, slot 0 becomes the fixed slot.
			if (HasAttribute(this.RootObject, "FixedInSlots"))
				FixedInSlotsList = new VPGsdmlValueList(GetAttribute(this.RootObject, "FixedInSlots"));
			else
				FixedInSlotsList = new VPGsdmlValueList("0");
			// When the attribute is absent, null is passed and the setter builds the list from the
			// fixed slots alone. With the default fixed slot 0 this gives an allowed list of "0".
			if (HasAttribute(this.RootObject, "AllowedInSlots"))
				AllowedInSlots = new VPGsdmlValueList(GetAttribute(this.RootObject, "AllowedInSlots"));
			else
				AllowedInSlots = null;
			// Only assigned when the attribute exists; otherwise PhysicalSubSlots keeps its
			// previous value.
			if (HasAttribute(this.RootObject, "PhysicalSubslots"))
				PhysicalSubSlots = new VPGsdmlValueList(GetAttribute(this.RootObject, "PhysicalSubslots"));
			
            // Module info and IO config data each wrap one named child element. Subslots, module
            // references and the later lists wrap every node that SelectRootNodes returns for the
            // given name.
            this.ModulInfo = new VPModulInfo(this.OwnerGsdmlFile) { RootObject = SelectElement(this.RootObject, "ModuleInfo") };
            this.ModulInfo.Parse();

            this.SubSlotItems = new List<VPSubslotItem>();
            foreach (var nodeSubslotList in this.SelectRootNodes("SubslotList"))
            {
                var subSlotItem = new VPSubslotItem(this.OwnerGsdmlFile) {OwnerDevice = this, RootObject = nodeSubslotList};
                subSlotItem.Parse();

                this.SubSlotItems.Add(subSlotItem);
            }

            this.IoConfigData = new VPIoConfigData(this.OwnerGsdmlFile) { RootObject = SelectElement(this.RootObject, "IOConfigData") };
            this.IoConfigData.Parse();

			ModuleItemReferences = new List<VPModuleItemRef>();
			foreach (var nodeModuleItemRef in this.SelectRootNodes("UseableModules"))
			{
				var moduleItemRef = new VPModuleItemRef(this.OwnerGsdmlFile) { RootObject = nodeModuleItemRef };
				moduleItemRef.Parse();

				ModuleItemReferences.Add(moduleItemRef);
			}
			// Derived from the complete reference list, so it must come after the loop that fills
			// ModuleItemReferences.
			DefaultModuleItems = VPGsdmlParserHelper.CreateDefaultModuleEntries(ModuleItemReferences);


            foreach (var virtualSubmoduleItems in this.SelectRootNodes("VirtualSubmoduleList"))
            {
                // Virtual submodules receive this access point as their owner. They are appended
                // to the list created with the object, which is not cleared here.
                var virtualSubmoduleItem = new VPVirtualSubmoduleItem(this.OwnerGsdmlFile, this) {RootObject = virtualSubmoduleItems};
                virtualSubmoduleItem.Parse();

                this.VirtualSubmoduleItems.Add(virtualSubmoduleItem);
            }

			UsableSubModuleItemReferences = new List<VPSubModuleItemRef>();
			foreach (var nodeSubModuleItemRef in this.SelectRootNodes("UseableSubmodules"))
			{
				var subModuleItemRef = new VPSubModuleItemRef(this.OwnerGsdmlFile) { RootObject = nodeSubModuleItemRef };
				subModuleItemRef.Parse();

				UsableSubModuleItemReferences.Add(subModuleItemRef);
			}
			// Each entry pairs an int with a usable submodule. Only entries whose submodule is
			// both FixedInSubslot and UsedInSubslot are copied into DefaultSubModuleItems.
			UsableSubModuleItems = VPGsdmlParserHelper.CreateDefaultSubModuleEntries(UsableSubModuleItemReferences);
			UsableSubModuleItems.Where(s => s.Item2.FixedInSubslot && s.Item2.UsedInSubslot).ToList().ForEach(t => DefaultSubModuleItems.Add(new Tuple<int, VPSubmoduleItemBase>(t.Item1, t.Item2)));
            // Each virtual submodule is added once per entry of its FixedInSubslotsList, keyed by
            // that entry, so a submodule fixed in subslots 1 and 2 gives two default entries. This
            // depends on the virtual submodule loop above having run.
            VirtualSubmoduleItems.ForEach(i => i.FixedInSubslotsList.ForEach(f => this.DefaultSubModuleItems.Add(new Tuple<int, VPSubmoduleItemBase>(f, i))));

			// hardcoded added submodules
			this.SystemDefinedSubmoduleItems = new List<IVPSystemDefinedSubmoduleItem>();
			// Each system-defined node is parsed both as an interface submodule and as a built-in
			// port submodule. Each object is kept only when its own Parse returns true, so one
			// node can yield zero, one or two items.
			foreach (var systemSubmoduleItems in this.SelectRootNodes("SystemDefinedSubmoduleList"))
			{
				var interfaceItem = new VPInterfaceSubmoduleItem(this.OwnerGsdmlFile) { RootObject = systemSubmoduleItems };
				if (interfaceItem.Parse())
					SystemDefinedSubmoduleItems.Add(interfaceItem);
				var builtInPortItem = new VPPortSubmoduleItemBuiltIn(this.OwnerGsdmlFile) { RootObject = systemSubmoduleItems };
				if (builtInPortItem.Parse())
					SystemDefinedSubmoduleItems.Add(builtInPortItem);
			}

			this.GraphicsReference = new List<VPGraphicItemRef>();
			foreach (var nodeGraphicsRef in SelectRootNodes("Graphics"))
			{
				var graphicItemRef = new VPGraphicItemRef(this.OwnerGsdmlFile) { RootObject = nodeGraphicsRef };
				graphicItemRef.Parse();
				GraphicsReference.Add(graphicItemRef);
			}
				
			return true;
		}
		#endregion

		#region public Member

        /// <summary>
        /// This is a public mutable list. The PnIoVersion setter and GetMaxAllowedPnIoVersion read
        /// it at call time, so changing it changes which versions are accepted and which one is the
        /// fallback.
        /// </summary>
        public System.Collections.Generic.List<string> AllowedPnIoVersions = new System.Collections.Generic.List<string>{ "V1.0", "V2.0", "V2.1", "V2.2", "V2.3"};

        public string Id { get; set; }

        public ushort MinDeviceInterval { get; set; }
        public ushort ObjectUuidLocalIndex { get; set; }

        /// <summary>
        /// Name aus der GSD Datei
        /// </summary>
        public string DeviceType { get; set; }
        public string ModuleIdentNumberTxt { get; set; }
        public UInt32 ModuleIdentNumber { get; set; }

        private string _pnIoVersion;
        public string PnIoVersion
        {
            get { return _pnIoVersion; }
            set
            {
                // Any value not in the list, such as "V3.0" or null, is replaced by the highest
                // allowed version, which is "V2.3" with the list as initialized.
                if (AllowedPnIoVersions.Contains(value))
                    _pnIoVersion = value;
                else
                    _pnIoVersion = this.GetMaxAllowedPnIoVersion();
            }
        }

        public bool IsMultipleWriteSupported { get; set; }
        public byte AddressAssignment { get; set; }
        public bool ParameterizationSpeedupSupported { get; set; }

        /// <summary>
        /// The initializer matches the floor that Parse enforces.
        /// </summary>
        public UInt32 MaxSupportedRecordSize { get; set; } = 4068;

        public UInt32 PowerOnToCommReady { get; set; }

        /// <summary>
        /// Takes the larger of 10000 and the highest subslot number and shifts it into the upper 16
        /// bits; bits above 16 in that number are lost. With subslots 1 and 32768 the result is
        /// 32768 &lt;&lt; 16 = 2147483648; with no subslot above 10000 it is 655360000. It reads
        /// SubSlotItems, so it needs Parse to have run.
        /// </summary>
        public UInt32 InterfaceStartAddress {
            get
            {
                UInt32 retIface = 10000;
                foreach (var submodul in SubSlotItems)
                {
                    if (submodul.SubslotNumberAsValue > retIface)
                    {
                        retIface = submodul.SubslotNumberAsValue;
                    }
                }

                return retIface << 16;
            }
        }
        
        public VPModulInfo ModulInfo { get; set; }
        public System.Collections.Generic.List<VPSubslotItem> SubSlotItems { get; set; }
        internal VPIoConfigData IoConfigData { get; set; }
        public System.Collections.Generic.List<VPModuleItemRef> ModuleItemReferences { get; set; }
        public System.Collections.Generic.List<VPSubModuleItemRef> UsableSubModuleItemReferences { get; set; }
        public System.Collections.Generic.List<System.Tuple<int, VPModuleItem>> DefaultModuleItems { get; set; } = new System.Collections.Generic.List<Tuple<int, VPModuleItem>>();
        public System.Collections.Generic.List<VPVirtualSubmoduleItem> VirtualSubmoduleItems { get; set; } = new System.Collections.Generic.List<VPVirtualSubmoduleItem>();
        /// <summary>
        /// Usable with only prm is Null, usable with prm can exist here
        /// </summary>
        public System.Collections.Generic.List<Tuple<int, VPSubModuleItem>> UsableSubModuleItems { get; set; } = new System.Collections.Generic.List<Tuple<int, VPSubModuleItem>>();
		/// <summary>
		/// Has no setter; Parse appends to the list created here.
		/// </summary>
		public System.Collections.Generic.List<Tuple<int, VPSubmoduleItemBase>> DefaultSubModuleItems { get;} = new System.Collections.Generic.List<Tuple<int, VPSubmoduleItemBase>>();
		public System.Collections.Generic.List<IVPSystemDefinedSubmoduleItem> SystemDefinedSubmoduleItems { get; set; }

        internal System.Collections.Generic.List<VPGraphicItemRef> GraphicsReference { get; set; }

        /// <summary>
        /// physical slot list, for one module exactly one slot is configured.
        /// But for example. modular modul, numeric modul, can be configured in multiple slots
        /// </summary>
        public VPGsdmlValueList PhysicalSlots { get; set; }

        private VPGsdmlValueList _allowedInSlots;
        public VPGsdmlValueList AllowedInSlots
        {
            get { return this._allowedInSlots; }
            // Stores the value, then checks each slot of the fixed list, or of the redundancy list
            // when FixedInSlots named several slots. Any slot no allowed range covers is appended
            // to the raw text, and the list is rebuilt. For example, allowed "1..4" with fixed "0"
            // becomes "1..4 0", whose ranges sort to (0,0), (1,4).
            set {
                this._allowedInSlots = value;
                if (this._fixedInSlotsList != null)//check that fixed slot is allowed
                {
                    var fixedInSlotsListToCheck = _systemRedundancyFixedInSlotsList == null
                        ? this._fixedInSlotsList
                        : _systemRedundancyFixedInSlotsList;
                    foreach (var rangeToCheck in fixedInSlotsListToCheck.Ranges)
                    {
                        for (var i = rangeToCheck.Item1; i <= rangeToCheck.Item2; i++)
                        {
                            if (_allowedInSlots == null || !_allowedInSlots.Ranges
                                    .Any(r => r.Item1 <= i && r.Item2 >= i))
                            {
                                var toAdd = this._allowedInSlots != null ? $"{this._allowedInSlots.RawValue} {i}" : $"{i}";
                                this._allowedInSlots = new VPGsdmlValueList(toAdd);
                            }
                        }
                    }
                }
            }
        }

        private VPGsdmlValueList _fixedInSlotsList;
        private VPGsdmlValueList _systemRedundancyFixedInSlotsList;
        public VPGsdmlValueList FixedInSlotsList
        {
            get { return this._fixedInSlotsList; }
            set
            {
                // value must not be null. A single slot number is used as is and clears any
                // earlier redundancy list; for example, "2" gives fixed slot 2.
                if (value.Ranges.Count() == 1 && value.Ranges.ElementAt(0).Item1 == value.Ranges.ElementAt(0).Item2)//only one number (xml atr = "1" or "1 3...5 8")
                {
                    this._fixedInSlotsList = value;
                    this._systemRedundancyFixedInSlotsList = null;//set it to null, if param FixedInSlots is set again
                }
                else //range (xml atr = "8 9" or "9...12") using fist as _fixedInSlotsId and next as _systemRedundancyFixedInSlotId
                {
                    // For "8 9" the fixed list becomes "8" and the whole "8 9" is kept as the
                    // redundancy list, which the AllowedInSlots setter checks instead. A single
                    // range such as "9..12" also lands here and gives fixed slot 9.
                    this._fixedInSlotsList =  new VPGsdmlValueList(value.Ranges.ElementAt(0).Item1.ToString());
                    this._systemRedundancyFixedInSlotsList = value;
                }
            }
        }

        /// <summary>
        /// After the setter, the fixed list holds exactly one value, so its Minimum is that slot
        /// number.
        /// </summary>
        public ulong FixedInSlot => FixedInSlotsList.Minimum;                   //use only fixect slot number

        /// <summary>
        /// physical subslot list
        /// </summary>
        public VPGsdmlValueList PhysicalSubSlots { get; set; }
        
        #endregion
        #region public method
        public VPDeviceAccessPointItem(VPGsdmlFile owner) : base(owner)
        {
        }
		public double? ReturnSubslotValue(int slotnumber, int subslotnumber)
        {
            for (long divisor = 10; divisor < int.MaxValue; divisor *= 10)
            {
                if (divisor < subslotnumber)
                {
                    return (double)(subslotnumber / divisor + slotnumber);
                }
            }

            return new double?();
        }
        #endregion
        #region private method

        /// <summary>
        /// Reads the text after the first character of each entry as an invariant-culture number,
        /// so "V2.3" becomes 2.3, and returns the entry with the largest number. If the list is
        /// empty, or no entry exceeds 0, it returns an empty string.
        /// </summary>
        private string GetMaxAllowedPnIoVersion()
        {
            double max = 0;
            string strMax = string.Empty;
            foreach (string str in AllowedPnIoVersions)
            {
                double d = System.Convert.ToDouble(str.Substring(1), System.Globalization.CultureInfo.InvariantCulture);
                if (d > max)
                {
                    max = d;
                    strMax = str;
                }
            }

            return strMax;
        }
        #endregion
    }
}
