/*
 * Wraps one caller chosen at construction from the caller factory. Caller cannot be swapped
 * afterwards, and an undefined callerType makes the constructor throw ArgumentOutOfRangeException.
 */
using Pelnolia.Diagnostic.Client.Enumeration;
using Pelnolia.Diagnostic.Client.Factory;
using Pelnolia.Diagnostic.Client.Interface;

namespace Pelnolia.Diagnostic.Client.Implement
{
    /// <summary>
    /// VPDiagnostic Client Caller Bridge class.
    /// </summary>
    public class VPDiagnosticBridge
    {
        public IVPDiagClientCaller Caller { get; private set; }

        #region Constructor

        public VPDiagnosticBridge(EVPCallerTypes callerType)
        {
            Caller = VPClientCallerFactory.Instance().CreateCaller(callerType);
        }

        #endregion
    }
}
