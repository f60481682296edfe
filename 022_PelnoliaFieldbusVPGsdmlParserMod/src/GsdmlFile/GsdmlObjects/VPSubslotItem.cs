using System;
using System.Linq;
using System.Xml.Linq;
using System.Globalization;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    /// <summary>
    /// A subslot entry of a device access point. It links to its system-defined submodule through
    /// the subslot number string.
    /// </summary>
    public class VPSubslotItem : VPGsdmlObject
    {
        /// <summary>
        /// Reference to the text in file segment.
        /// </summary>
        public string NameTextId { get; set; }
        /// <summary>
        /// Address of the slot: also the path to the data in the fdf files.
        /// </summary>
        public string SubslotNumber { get; set; }
        /// <summary>
        /// Converted property from <see cref="SubslotNumber"/> to integer.
        /// </summary>
        public UInt32 SubslotNumberAsValue
        {
            get
            {
                if (string.IsNullOrEmpty(SubslotNumber))
                {
                    return 0;
                }
                UInt32 val = 0;
                // Only the lowercase "0x" prefix is treated as hex, and "0X…" falls to the decimal
                // branch. Example: "0x8001" gives 32769.
                if (SubslotNumber.StartsWith("0x"))
                {
                    string hex_val = SubslotNumber.Remove(0, 2);
                    // Stripping leading zeros turns "0x0" into an empty string. The parse then
                    // fails and the result is 0.
                    while (hex_val.StartsWith("0"))
                    {
                        hex_val = hex_val.Remove(0, 1);
                    }
                    if (uint.TryParse(hex_val, NumberStyles.HexNumber, null, out val))
                    {
                        return val;
                    }
                }
                else
                {
                    if (uint.TryParse(SubslotNumber, out val))
                    {
                        return val;
                    }
                }
                // Anything that can't be parsed gives 0, the same as an empty subslot number.
                return 0;
            }
        }

        /// <summary>
        /// Owner device of type <see cref="VPDeviceAccessPointItem"/>
        /// </summary>
        public VPDeviceAccessPointItem OwnerDevice { get; set; }
        /// <summary>
        /// Subslot configuration of type <see cref="Model.GsdmlFile.GsdmlObjects.IVPSystemDefinedSubmoduleItem"/> belonging to this submodule slot.
        /// </summary>
        public IVPSystemDefinedSubmoduleItem SubSlotConfigurationItem
        {
            get
            {
                if (OwnerDevice != null)
                {
                    // The match compares raw strings, so "1" and "0x1" do not match.
                    return OwnerDevice.SystemDefinedSubmoduleItems.FirstOrDefault(it => it.SubslotNumber == SubslotNumber);
                }
                return null;
            }
        }
        /// <summary>
        /// Represents text of gsdml file for <see cref="VPSubslotItem"/>.
        /// </summary>
        public string Name => OwnerGsdmlFile.GetText(NameTextId);

        /// <summary>
        /// Ctor of <see cref="VPSubslotItem"/> under node <paramref name="owner"/>
        /// </summary>
        /// <param name="owner">owner node of type <see cref="VPGsdmlFile"/></param>
        public VPSubslotItem(VPGsdmlFile owner) : base(owner)
        {
        }

        /// <summary>
        /// <see cref="VPGsdmlObject.Parse"/>
        /// </summary>
        /// <returns></returns>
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

            NameTextId = GetAttribute(RootObject, "TextId");
            SubslotNumber = GetAttribute(RootObject, "SubslotNumber");
            return true;

        }


    }
}
