namespace Pelnolia.VPSystem.VPTypes.Interfaces
{
    using System;
    using System.Collections.Generic;
    using Pelnolia.VPSystem.VPTypes.Enumeration;

    /// <summary>
    /// Inherits message text, buttons and icon from IVPMessageContentOwner, which lets ShowError
    /// present it as a message box. ErrorCode is read-only here; SetNewErrorCode is the only member
    /// that changes it.
    /// </summary>
    public interface IVPException : IVPMessageContentOwner
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        object Identifier { get; set; }

        /// <summary>
        /// MessageContext is separate from the inherited Context; both are untyped objects, so
        /// readers must cast.
        /// </summary>
        object MessageContext { get; set; }

        /// <summary>
        /// Gets the error code.
        /// </summary>
        int ErrorCode { get; }

        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        string Source { get; set; }

        /// <summary>
        /// Gets or sets the output source caption.
        /// </summary>
        /// <value>
        /// The output source caption.
        /// </value>
        string OutputSourceCaption { get; set; }

        /// <summary>
        /// Gets or sets the sender.
        /// </summary>
        object Sender { get; set; }

        /// <summary>
        /// Prints the error
        /// </summary>
        string ToString();

        /// <summary>
        /// To the normalized string.
        /// </summary>
        /// <returns></returns>
        string ToNormalizedString(bool withInnerException = true);

        /// <summary>
        /// Prints only the error message without calling stack or source.
        /// </summary>
        /// <returns>Only the error message.</returns>
        string ToShortString();

        /// <summary>
        /// Flushes this instance.
        /// </summary>
        /// <seealso cref="SVPGlobalEventCache.AddException(Pelnolia.VPSystem.VPTypes.Interfaces.IVPException)"></seealso>
        void Flush();

        /// <summary>
        /// Shows the message box of an exception 
        /// </summary>
        void ShowError();

        /// <summary>
        /// Gets the language independent compiler error function.
        /// For details see the method.
        /// </summary>
        /// <returns>A function, that gets a list of compiler specific parameters and creates a language independent exception string for EVA.</returns>
        Func<List<int>, string> GetLanguageIndependentCompilerErrorFunction();

        /// <summary>
        /// Sets the new error code.
        /// </summary>
        /// <param name="errorCode">The new error code</param>
        /// <remarks>
        /// Changing the ErrorCode of a VPException must be used rarely. There is no reason to do it at all.
        /// The only purpose of this method is for specific CCL-Handling of some exceptions. Do NEVER call this method except for that case.
        /// </remarks>
        void SetNewErrorCode(int errorCode);
    }
}
