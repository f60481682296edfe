using System;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    /// <summary>
    /// Port submodule built into the device access point. It exposes its subslot number, name and
    /// parameterization flag through IVPSystemDefinedSubmoduleItem.
    /// </summary>
    public class VPPortSubmoduleItemBuiltIn : VPPortSubmoduleItem, IVPSystemDefinedSubmoduleItem
    {
        /// <summary>
        /// Always returns false.
        /// </summary>
        public override bool Pluggable => false;
        /// <summary>
        /// IMPORTANT: built in subslot numbers need to match device access point subslot numbers.
        /// </summary>
        public string SubslotNumber { get; set; }
        /// <summary>
        /// Converted property from <see cref="SubslotNumber"/> to integer.
        /// </summary>
        public UInt32 SubslotNumberAsValue => (UInt32)VPStringHelper.AnyStringToInt(SubslotNumber);
        /// <summary>
        /// Identifier of the gsdml text for this submodule.
        /// </summary>
        public string TextId { get; set; }
        /// <summary>
        /// Represents text of gsdml file for <see cref="VPPortSubmoduleItemBuiltIn"/>.
        /// </summary>
        public string Name => OwnerGsdmlFile.GetText(TextId);
        /// <summary>
        /// s. <see cref="IVPSystemDefinedSubmoduleItem.ParameterizationDisallowed"/>
        /// </summary>
        public bool ParameterizationDisallowed { get; set; }

        /// <summary>
        /// Ctor of <see cref="VPPortSubmoduleItemBuiltIn"/> under node <paramref name="owner"/>
        /// </summary>
        /// <param name="owner">owner node of type <see cref="VPGsdmlFile"/></param>
        public VPPortSubmoduleItemBuiltIn(VPGsdmlFile owner) : base(owner)
        {
        }

        /// <summary>
        /// <see cref="VPGsdmlObject.Parse"/>
        /// </summary>
        /// <returns></returns>
        public override bool Parse()
        {
            // The base parse already rejects elements that are not named PortSubmoduleItem.
            if (!base.Parse())
            {
                return false;
            }
            if (RootObject == null)
            {
                return false;
            }

            SubslotNumber = GetAttribute(RootObject, "SubslotNumber");
            TextId = GetAttribute(RootObject, "TextId");
            // The attribute is read without a presence check, unlike the ringport flags in the
            // base class.
            ParameterizationDisallowed = GetAttributeAsBool(RootObject, "ParameterizationDisallowed");
            return true;

        }


    }
}
