namespace Pelnolia.VPSystem.VPTypes.Interfaces
{
    using System;
    using Pelnolia.VPSystem.VPTypes.Enumeration;

    /// <summary>
    /// Maps error sources to display strings; callers pass either an EVPCommunicationReturnCodes
    /// value or an Exception.
    /// </summary>
    public interface IVPExceptionManager
    {
        /// <summary>
        /// Gets the text.
        /// </summary>
        /// <param name="returnCode">The return code.</param>
        /// <returns></returns>
        string GetText(EVPCommunicationReturnCodes returnCode);

        /// <summary>
        /// Gets the text.
        /// </summary>
        /// <param name="ex">The exception of the type <see cref="VPOFExceptionBase"/> whith ErrorCode.
        /// If ErrorCode 0 is exception would be a general exception. A none VPOFExceptionBase or null parameter will returns a empty string.</param>
        /// <returns></returns>
        string GetText(Exception ex);
    }

}
