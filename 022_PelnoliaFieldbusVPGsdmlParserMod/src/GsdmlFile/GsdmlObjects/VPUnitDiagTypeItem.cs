/*
 * Reads the UserStructureIdentifier attribute of one UnitDiagType element into a 16-bit value.
 * Parse returns false when the base parse fails or no element is assigned, and it reads no other
 * attribute.
 */
using System;


namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    class VPUnitDiagTypeItem : VPGsdmlObject
    {
        public UInt16 UserStructureIdentifier { get; set; }

        public VPUnitDiagTypeItem(VPGsdmlFile owner) : base(owner)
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

            // <UnitDiagType TypeIdentifier="UserStructureIdentifierBased" UserStructureIdentifier="1"/>
            UserStructureIdentifier = GetAttributeAsUint16(RootObject, "UserStructureIdentifier");
            
            return true;

        }
    }
}
