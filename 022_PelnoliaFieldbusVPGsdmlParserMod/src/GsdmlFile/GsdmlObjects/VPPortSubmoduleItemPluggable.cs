using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    /// <summary>
    /// Port submodule that can be plugged. It reads nothing beyond the attributes the base class
    /// parses.
    /// </summary>
    public class VPPortSubmoduleItemPluggable : VPPortSubmoduleItem
    {
        /// <summary>
        /// Always returns true.
        /// </summary>
        public override bool Pluggable => true;


        /// <summary>
        /// Ctor of <see cref="VPPortSubmoduleItemPluggable"/> under node <paramref name="owner"/>
        /// </summary>
        /// <param name="owner">owner node of type <see cref="VPGsdmlFile"/></param>
        public VPPortSubmoduleItemPluggable(VPGsdmlFile owner) : base(owner)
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

            return true;

        }


    }
}
