using System;
using Pelnolia.Communication.Core.Types;
using Pelnolia.VPSystem.VPManagement.OnlineManagement;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPModuls.Communication;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.Communication.Core.Interfaces
{
    /// <summary>
    /// A connection that builds the commands for its device and reports their answers.
    /// </summary>
    public interface IVPCommunicationObjectExtended : IVPCommunicationObject
    {
        /// <summary>
        /// Raised for every answer telegram, also for failed ones (see ReturnCode).
        /// </summary>
        event EventHandler<VPRecieveTelegramEventArgs> RecieveAnswer;

        bool DiagnosticActive { get; set; }

        EVPTraceLevel TraceLevel { get; set; }

        IVPExceptionManager ExceptionManager { get; }

        /// <summary>
        /// Null when the connection does not run over a gateway.
        /// </summary>
        IVPGateWay GateWay { get; }

        IVPCommand CreateLogin(IVPPcCommunicationInterface pcInterface, IVPDevice device);

        IVPCommand GetCommand(EVPJobTypes jobType);

        /// <summary>
        /// Sets a parameter of the command; false when the command has no such parameter or the
        /// value does not fit.
        /// </summary>
        bool SetParameter(IVPCommand command, string key, object value);

        IVPCommand CreateReadValues(IVPValue[] values, bool cyclicRead);

        IVPCommand CreateDeleteValuesFromList(IVPValue[] values);

        /// <summary>
        /// Creates the telegram content of a value of the given type.
        /// </summary>
        IVPValueContent CreateContent(TypeCode dataType, object value);
    }
}
