/*
 * Exposes the fieldbus master elements among a component's sub-items, by filtering them lazily on
 * each read. Construction is protected, so only this class or a derived type can create an
 * instance, and all setup passes unchanged to the base class.
 */
using System.Collections.Generic;
using System.Linq;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPObjects.Bus
{
    public class VPVBusFieldbusMasterComponent : VPComponentCp, ICmpFieldbusMaster, IVPBusComponent
    {
        #region Properties

        /// <summary>
        /// The sequence is re-evaluated on every enumeration, so it reflects the sub-items at that
        /// moment. It keeps only items that implement the element interface, and the type test
        /// guarantees the cast never yields null.
        /// </summary>
        public IEnumerable<IVPIElemFieldbusMaster> MasterElements => SubItems.Where(item => item is IVPIElemFieldbusMaster)
                                                                           .Select(item => item as IVPIElemFieldbusMaster);

        #endregion

        #region Construction

        /// <summary>
        /// Only derived types can call this; owner, data and project go to the base constructor
        /// unchanged.
        /// </summary>
        protected VPVBusFieldbusMasterComponent(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject) : base(owner, data, ownerProject)
        {
        }

        #endregion
    }
}
