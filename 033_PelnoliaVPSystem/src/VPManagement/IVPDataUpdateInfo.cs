using System;

namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Update result that also returns the affected row's Guid and its id. Depending on the
    /// operation, ReturnId can hold either the row id or a timestamp.
    /// </summary>
    public interface IVPDataUpdateInfo : IVPDataResultInfo
    {
        /// <summary>
        /// Gets or sets the return GUID.
        /// </summary>
        /// <value>The return GUID.</value>
        Guid ReturnGuid{get;set;}

        /// <summary>
        /// Gets or sets the id of the data or timestamp
        /// </summary>
        /// <value>The return id.</value>
        int ReturnId{get;set;}
    }
}
