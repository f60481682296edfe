using System;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    /// <summary>
    /// Base class for port subslot configuration. <see cref="VPPortSubmoduleItemPluggable"/> or <see cref="VPPortSubmoduleItemBuiltIn"/>
    /// </summary>
    public abstract class VPPortSubmoduleItem : VPGsdmlObject
    {
        /// <summary>
        /// True for <see cref="VPPortSubmoduleItemPluggable"/> and False for <see cref="VPPortSubmoduleItemBuiltIn"/>
        /// </summary>
        public abstract bool Pluggable { get; }

        /// <summary>
        /// Identifier for placable submodules.
        /// </summary>
        public string ModuleId { get; set; }
        /// <summary>
        /// Submodule identifier for built in submodules.
        /// </summary>
        public string SubmoduleIdentNumber { get; set; }

        /// <summary>
        /// Converted property from <see cref="SubmoduleIdentNumber"/> to integer.
        /// </summary>
        public UInt32 SubmoduleIdentNumberAsValue => (UInt32)VPStringHelper.AnyStringToInt(SubmoduleIdentNumber);
        /// <summary>
        /// Attribute for ringport functionality. (Is optional)
        /// </summary>
        public bool SupportsRingportConfig { get; set; }
        /// <summary>
        /// Attribute for ringport functionality. (Is optional)
        /// </summary>
        public bool IsDefaultRingport { get; set; }

        /// <summary>
        /// Ctor of <see cref="VPPortSubmoduleItem"/> under node <paramref name="owner"/>
        /// </summary>
        /// <param name="owner">owner node of type <see cref="VPGsdmlFile"/></param>
        public VPPortSubmoduleItem(VPGsdmlFile owner) : base(owner)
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

            // Only PortSubmoduleItem elements are accepted. Any other element fails the parse
            // before any attribute is read.
            if (RootObject.Name.LocalName != "PortSubmoduleItem")
            {
                return false;
            }

            ModuleId = GetAttribute(RootObject, "ID");
            SubmoduleIdentNumber = GetAttribute(RootObject, "SubmoduleIdentNumber");

            // Both ringport flags are read only when their attribute is present. Otherwise they
            // keep their current value, which is false on a new object.
            if (HasAttribute(RootObject, "SupportsRingportConfig"))
            {
                SupportsRingportConfig = GetAttributeAsBool(RootObject, "SupportsRingportConfig");
            }

            if (HasAttribute(RootObject, "IsDefaultRingport"))
            {
                IsDefaultRingport = GetAttributeAsBool(RootObject, "IsDefaultRingport");
            }

            //DO NOT parse port subslot configuration invariant way. --> Leaf classes have own implementation.

            return true;
        }
    }
}
