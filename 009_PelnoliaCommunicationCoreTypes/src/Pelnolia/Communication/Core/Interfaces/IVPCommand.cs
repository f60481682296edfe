using System.Collections.Generic;

namespace Pelnolia.Communication.Core.Interfaces
{
    /// <summary>
    /// Request telegram to the device, filled by parameter name.
    /// </summary>
    public interface IVPCommand
    {
        IDictionary<string, IVPParam> Parameters { get; }

        /// <summary>
        /// Sends the telegram and returns its job id, which the answer carries again.
        /// </summary>
        ushort Execute();
    }
}
