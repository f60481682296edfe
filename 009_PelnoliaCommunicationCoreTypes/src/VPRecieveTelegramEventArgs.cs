using System;
using Pelnolia.Communication.Core.Interfaces;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.Communication.Core.Types
{
    /// <summary>
    /// An answer telegram as the communication object reports it.
    /// </summary>
    public class VPRecieveTelegramEventArgs : EventArgs
    {
        public EVPJobTypes JobType { get; set; }

        /// <summary>
        /// Job id the command's Execute returned.
        /// </summary>
        public ushort JobId { get; set; }

        public EVPCommunicationReturnCodes ReturnCode { get; set; }

        public IVPAnswer Answer { get; set; }
    }
}
