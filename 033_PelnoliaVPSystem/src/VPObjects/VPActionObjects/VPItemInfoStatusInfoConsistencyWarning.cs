/*
 * Status info marking a consistency problem on a single object as a warning; both constructors
 * defer to the base and then run Init, which sets the Warning state and the consistency-warning
 * icon.
 */
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    /// <summary>
    /// InfoStatus für Warnungen zur Konsistenz auf dem Status einzelner Objekte
    /// </summary>
    public class VPItemInfoStatusInfoConsistencyWarning : VPItemInfoStatusInfoBase
    {
        public VPItemInfoStatusInfoConsistencyWarning(string source, string message, string description = null)
            : base(source, message, description)
        {
            this.Init();
        }

        public VPItemInfoStatusInfoConsistencyWarning()
            : base()
        {
            this.Init();
        }

        /// <summary>
        /// Protected, so derived types can reuse it.
        /// </summary>
        protected void Init()
        {
            this.ItemInfoState = EVPItemInfoState.Warning;
            this.StatusImageSource = "/Pelnolia.Icons;component/Environment/Consistency_Warning_16.png";
        }
    }
}
