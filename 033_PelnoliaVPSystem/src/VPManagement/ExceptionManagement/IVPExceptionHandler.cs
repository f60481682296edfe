/*
 * A single entry point that receives an exception to handle.
 */
using System;
namespace Pelnolia.VPSystem.VPManagement.ExceptionManagement
{
	public interface IVPExceptionHandler
	{
        #region Public Methods

        void HandleException(Exception ex);
        #endregion Public Methods
    }
}
