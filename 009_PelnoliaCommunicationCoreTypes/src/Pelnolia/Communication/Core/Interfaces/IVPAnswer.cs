using System.Collections.Generic;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.Communication.Core.Interfaces
{
    /// <summary>
    /// Answer telegram of the device; its values are kept by parameter name.
    /// </summary>
    public interface IVPAnswer
    {
        IDictionary<string, IVPParam> Parameters { get; }

        /// <summary>
        /// Return code of the job the answer belongs to.
        /// </summary>
        EVPCommunicationReturnCodes ReturnCode { get; }
    }
}
