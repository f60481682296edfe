/*
 * Reads a virtual submodule's FixedInSubslots attribute during Parse, defaulting to subslot 1, and
 * expands its ranges into individual subslot numbers.
 */
using System.Collections.Generic;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    public class VPVirtualSubmoduleItem : VPSubmoduleItemBase
    {
        public VPGsdmlValueList FixedInSubslots { get; set; }

        public List<int> FixedInSubslotsList
        {
            get
            {
                var retVal = new List<int>();
                // Builds a new list on every read, and Parse must have run first or
                // FixedInSubslots is null. Ranges are inclusive: (1,3) and (5,5) yield 1, 2, 3, 5.
                foreach (var tuple in FixedInSubslots.Ranges)
                {
                    for (var i = tuple.Item1; i <= tuple.Item2; i++)
                    {
                        retVal.Add((int)i);
                    }
                }
                return retVal;
            }
        }

        public VPVirtualSubmoduleItem(VPGsdmlFile owner, VPGsdmlObject parent)
            : base(owner, parent)
        {
        }

        public override bool Parse()
        {
            // Base parsing runs first, and its failure or a missing RootObject ends parsing.
            if (!base.Parse())
                return false;
            if (RootObject == null)
                return false;
            if (HasAttribute(RootObject, "FixedInSubslots"))
                FixedInSubslots = new VPGsdmlValueList(GetAttribute(RootObject, "FixedInSubslots"));
            else
                FixedInSubslots = new VPGsdmlValueList("1");
            return true;
        }
    }
}
