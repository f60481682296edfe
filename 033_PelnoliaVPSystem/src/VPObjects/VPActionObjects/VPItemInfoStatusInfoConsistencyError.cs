/*
 * Status info marking a consistency problem on a single object as an error; both constructors
 * defer to the base and then run Init, which sets the Error state and the consistency-error icon.
 */
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    /// <summary>
    /// InfoStatus für Fehler im Zusammenhang mit der Konsistenz auf dem Status einzelner Objekte
    /// </summary>
    public class VPItemInfoStatusInfoConsistencyError : VPItemInfoStatusInfoBase
    {
        public VPItemInfoStatusInfoConsistencyError(string source, string message, string description = null)
            : base(source, message, description)
        {
            this.Init();
        }

        public VPItemInfoStatusInfoConsistencyError()
            : base()
        {
            this.Init();
        }

        /// <summary>
        /// Protected, so derived types can reuse it.
        /// </summary>
        protected void Init()
        {
            this.ItemInfoState = EVPItemInfoState.Error;
            this.StatusImageSource = "/Pelnolia.Icons;component/Environment/Consistency_Error_16.png";
        }
    }
}
