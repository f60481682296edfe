/*
 * Reads a submodule reference element into the target ID and three subslot lists for allowed, used
 * and fixed subslots, each built from its attribute text by VPGsdmlValueList. The lists stay null
 * until Parse runs after RootObject is set.
 */
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    public class VPSubModuleItemRef : VPGsdmlObject
    {
        public string SubModuleItemTarget { get; set; }
        public VPGsdmlValueList AllowedInSubSlots { get; set; }
        public VPGsdmlValueList UsedInSubSlots { get; set; }
        public VPGsdmlValueList FixedInSubSlots { get; set; }

        /// <summary>
        /// Resolved through the owning file by target ID on every read, not cached.
        /// </summary>
        public VPSubModuleItem SubModuleReference => OwnerGsdmlFile.GetSubModuleReference(SubModuleItemTarget);

        public VPSubModuleItemRef(VPGsdmlFile owner) : base(owner)
        {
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

            // The XML attribute names are spelled SubmoduleItemTarget and end in Subslots, unlike
            // the property names.
            SubModuleItemTarget = GetAttribute(RootObject, "SubmoduleItemTarget");
            AllowedInSubSlots = new VPGsdmlValueList(GetAttribute(RootObject, "AllowedInSubslots"));
            UsedInSubSlots = new VPGsdmlValueList(GetAttribute(RootObject, "UsedInSubslots"));
            FixedInSubSlots = new VPGsdmlValueList(GetAttribute(RootObject, "FixedInSubslots"));
            return true;

        }
    }
}
