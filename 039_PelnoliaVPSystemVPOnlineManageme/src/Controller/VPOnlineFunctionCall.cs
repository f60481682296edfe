/*
 * Pairs a job type, fixed at construction, with a command that can be set or replaced at any time,
 * and runs that command on demand.
 */
using Pelnolia.Communication.Core.Interfaces;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPOnlineManagement.Controller
{
    public class VPOnlineFunctionCall
    {
        private IVPCommand _cmd;
        public EVPJobTypes FunctionCallType { get; private set; }

        public IVPCommand Command
        {
            get
            {
                return _cmd;
            }
        }

        public VPOnlineFunctionCall(EVPJobTypes type)
        {
            FunctionCallType = type;
        }

        
        public void SetFunctionCall(IVPCommand cmd)
        {
            _cmd = cmd;
        }

        public ushort Invoke()
        {
            // When no command has been set, this returns 0 instead of throwing.
            return _cmd?.Execute() ?? 0;
        }

    }
}
