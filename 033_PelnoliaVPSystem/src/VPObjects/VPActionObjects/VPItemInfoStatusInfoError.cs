/*
 * Status info for an error on an object's status; each constructor calls the base, then Init sets
 * the FatalError state and the config-error icon.
 */
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    /// <summary>
    /// InfoStatus für Fehler im Zusammenhang mit dem Status einzelner Objekte
    /// </summary>
    public class VPItemInfoStatusInfoError : VPItemInfoStatusInfoBase
    {
        public VPItemInfoStatusInfoError()
            : base()
        {
            this.Init();
        }

        /// <summary>
        /// Only a message is passed on; there is no source or description.
        /// </summary>
        public VPItemInfoStatusInfoError(string message)
            : base(message)
        {
            this.Init();
        }

        private void Init()
        {
            this.ItemInfoState = EVPItemInfoState.FatalError;
            this.StatusImageSource = "/Pelnolia.Icons;component/Environment/ConfigError_16.png";
        }
    }
}
