/*
 * Adds a bus master component that lists its fieldbus master elements and can be produced through
 * the component factory. RegisterCreator hands a private creator to the factory singleton. Create
 * then builds an instance only for data whose class, category and group match fixed values. The
 * constructor is protected, so the factory path goes through that nested creator.
 */
using System.Collections.Generic;
using System.Linq;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPObjects.Bus
{
    public class VPVBusMasterComponent : VPBusComponent, ICmpFieldbusMaster
    {
        #region Properties

        /// <summary>
        /// The list is filtered lazily from the sub-items on each enumeration, so an empty result
        /// means no sub-item implements the element interface.
        /// </summary>
        public IEnumerable<IVPIElemFieldbusMaster> MasterElements => SubItems.Where(item => item is IVPIElemFieldbusMaster)
                                                                           .Select(item => item as IVPIElemFieldbusMaster);

        #endregion

        #region Construction

        protected VPVBusMasterComponent(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject) : base(owner, data, ownerProject)
        {
        }
        #endregion

        #region Registration

        /// <summary>
        /// Returns whatever result the factory reports for registering this creator.
        /// </summary>
        public static bool RegisterCreator()
        {
            return VPComponentFactory.Instance.RegisterCreator(new VPVBusMasterComponentCreator());
        }

        private sealed class VPVBusMasterComponentCreator : VPComponentFactoryCreator
        {
            #region Methods (public)

            /// <summary>
            /// Returns null instead of throwing when the data is absent or does not describe this
            /// component.
            /// </summary>
            public override VPComponent Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            {
                if (data == null)
                    return null;
                // All three values must match exactly and case-sensitively. For example, data with
                // category "masterComponent" but group "CAN" falls through and returns null.
                if (data.ItemClass.Value == "component" && data.ItemCategory.Value == "masterComponent" && data.ItemGroup.Value == "VBUS")
                    return new VPVBusMasterComponent(owner, data, ownerProject);
                return null;
            }

            #endregion
        }
        #endregion
    }
}
