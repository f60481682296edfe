namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Result returned by a stored operation: an integer return code plus a message text.
    /// </summary>
    public interface IVPDataResultInfo : IVPCreatableResultObject
    {
        /// <summary>
        /// Gets or sets the return message.
        /// </summary>
        /// <value>The return message.</value>
        string ReturnMessage{get;set;}

        /// <summary>
        /// Gets or sets the returns code.
        /// </summary>
        /// <value>The return code.</value>
        int ReturnCode{get;set;}
    }
}
