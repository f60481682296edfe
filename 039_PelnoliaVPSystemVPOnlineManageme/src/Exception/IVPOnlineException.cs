using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement.Language;

namespace Pelnolia.VPSystem.VPOnlineManagement.Exception
{
    /// <summary>
    /// Interface für eine Online-Exception
    /// </summary>
    public interface IVPOnlineException : IVPSystemException
    {
        /// <summary>
        /// Getter für den LanguageManager, der für das Laden von Texten benötigt wird.
        /// </summary>
        IVPLanguageManager Langloader { get; }
    }
}
