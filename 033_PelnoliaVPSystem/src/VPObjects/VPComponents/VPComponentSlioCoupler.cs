using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.VPSystem.VPObjects.VPComponents
{
    /// <summary>
    /// Base of the SLIO bus couplers of the fieldbuses. A coupler offers 512 bytes of I/O and of
    /// parameter data to the modules behind it unless a fieldbus coupler gives other ranges.
    /// </summary>
    public abstract class VPComponentSlioCoupler : VPBusComponent
    {
        protected VPComponentSlioCoupler(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
        }

        /// <summary>
        /// Bytes of parameter data that all modules behind the coupler may use together.
        /// </summary>
        public virtual int ParameterByteRange => 512;

        /// <summary>
        /// Bytes of input data, and likewise of output data, that all modules behind the coupler
        /// may use together.
        /// </summary>
        public virtual int IoByteRange => 512;
    }
}
