using System;

namespace Pelnolia.Framework.LicenceManagement.Model
{
    /// <summary>
    /// Tells the licence manager how the activation dialog was left.
    /// </summary>
    public class VPActivationEventArgs : EventArgs
    {
        public VPActivationEventArgs(EVPActivationState status)
        {
            Status = status;
        }

        public EVPActivationState Status { get; private set; }
    }
}
