/*
 * Wraps a reference from a slot list to a module. Parse reads the target module id and the
 * allowed, used and fixed slot attributes as value lists. ModuleReference resolves the target
 * through the owner file's GetModuleReference on each read.
 */
namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    public class VPModuleItemRef : VPGsdmlObject
    {
        public string ModuleItemTarget { get; set; }
        public VPGsdmlValueList AllowedInSlots { get; set; }
        public VPGsdmlValueList UsedInSlots { get; set; }
        public VPGsdmlValueList FixedInSlots { get; set; }

        public VPModuleItem ModuleReference
        {
            get
            {
                return OwnerGsdmlFile.GetModuleReference(ModuleItemTarget);
            }
        }

        public VPModuleItemRef(VPGsdmlFile owner) : base(owner)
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

            ModuleItemTarget = GetAttribute(RootObject, "ModuleItemTarget");
            // Each slot list is built even when its attribute is absent, from the empty string
            // that GetAttribute returns.
            AllowedInSlots = new VPGsdmlValueList(GetAttribute(RootObject, "AllowedInSlots"));
            UsedInSlots = new VPGsdmlValueList(GetAttribute(RootObject, "UsedInSlots"));
            FixedInSlots = new VPGsdmlValueList(GetAttribute(RootObject, "FixedInSlots"));
            return true;
        }
    }
}
