/*
 * Status info whose constructors call the base and then Init, which sets the InconsistentError
 * state, not Warning, and the inconsistency icon.
 */
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    public class VPItemInfoStatusInfoWarning : VPItemInfoStatusInfoBase
    {
        /// <summary>
        /// Only a message is passed on; there is no source or description.
        /// </summary>
        public VPItemInfoStatusInfoWarning(string message)
            : base(message)
        {
            this.Init();
        }

        public VPItemInfoStatusInfoWarning()
            : base()
        {
            this.Init();
        }

        private void Init()
        {
            this.ItemInfoState = EVPItemInfoState.InconsistentError;
            this.StatusImageSource = "/Pelnolia.Icons;component/Environment/Inconsistence_16.png";
        }
    }
}
