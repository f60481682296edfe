using System;

namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Logging contract. The overloads without an exception or severity leave those out.
    /// ReconfigureLogfilePath takes the new log file path, and IsDebugEnabled switches debug
    /// output.
    /// </summary>
    public interface IVPLogManager
    {
        /// <summary>
        /// Writes the specified message.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="message">The message.</param>
        /// <param name="ex">The exception.</param>
        /// <param name="severity">The facility.</param>
        void Write(object sender, string message, Exception ex, VPLogCategory severity);

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="message">The message.</param>        
        /// <param name="severity">The facility.</param>
        void Write(object sender, string message, VPLogCategory severity);

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="message">The message.</param>
        void Write(object sender, string message);

        /// <summary>
        /// Enables, or disables the log managers debug output mode
        /// Property is not implemented in VP v14
        /// </summary>
        /// <value><c>true</c> if [debug]; otherwise, <c>false</c>.</value>
        bool IsDebugEnabled { get; set; }

        /// <summary>
        /// Reconfigures the logfile path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <remarks>Method is not yet implemented, execute this method if the user enters a new path for the electronic logbook</remarks>
        void ReconfigureLogfilePath(string path);
    }
}
