/*
 * Submodule item that adds two subslot flags to the shared submodule base; Parse only checks the
 * base result and that an element is assigned. FixedInSubslot starts true and UsedInSubslot starts
 * false.
 */
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;


namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    public class VPSubModuleItem : VPSubmoduleItemBase
    {
        public bool FixedInSubslot { get; set; } = true;

        public VPSubModuleItem(VPGsdmlFile owner, VPGsdmlObject parent) : base(owner, parent)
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

            return true;

        }

        public bool UsedInSubslot { get; set; }
    }
}
