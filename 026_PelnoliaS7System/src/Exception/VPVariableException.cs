/*
 * A VPSystemException whose output handling is tied to one output controller, the one with id
 * SVPOutputControllerIds.S7EnvironmentController. The four constructors only forward their
 * arguments to the base class, while Flush and RemoveOutput both send their work to that
 * controller id.
 */
#region - Using directives-

using System;
using System.Diagnostics.Contracts;

using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement.OutputManagement;
using Pelnolia.VPSystem.VPTypes.Constants;

#endregion - Using directives-

namespace Pelnolia.S7System.Exception
{
    
    public class VPVariableException : VPSystemException
    {

        public VPVariableException(object sender, string func)
            : base(sender, func)
        {
           
        }

        public VPVariableException(object sender, string func, System.Exception e)
            : base(sender, func, e)
        {
           
        }

        public VPVariableException(object sender, string func, string message, System.Exception e)
            : base(sender, func, message, e)
        {
            
        }
        public VPVariableException(object sender, string func, string message)
            : base(sender, func, message)
        {
            
        }



        /// <summary>
        /// Flushes through the base overload that takes a controller id, so output goes to the S7
        /// environment controller.
        /// </summary>
        public override void Flush()
        {
            base.Flush(SVPOutputControllerIds.S7EnvironmentController);
        }

        public override void RemoveOutput(System.Linq.Expressions.Expression<Func<IVPOutputEntry, bool>> criteria)
        {
            // Both checks must pass before the indexer runs. With no output manager, or with the
            // controller not registered, the call does nothing instead of throwing.
            if (this.OutputManager != null && this.OutputManager.Controllers.ContainsKey(SVPOutputControllerIds.S7EnvironmentController))
            {
                this.OutputManager.Controllers[SVPOutputControllerIds.S7EnvironmentController].ClearOutput(criteria);
            }
        }
    }
}
