/*
 * Exception for a TCI tool name that matches no supported tool; constructing it also writes the
 * same message to the error log, so creating it alone logs it.
 */
using System;
using Pelnolia.VPSystem.VPManagement.Logging;

namespace Pelnolia.ToolJunction.DataProvider.Tci.Exceptions
{
    public class VPNotSupportedThirdPartyToolException : Exception
    {
        public VPNotSupportedThirdPartyToolException(string notSupportedEngineeringSystem) : base($"Not supported third party tool ('{notSupportedEngineeringSystem}') identified in TCI data.")
        {
            VPLoggingFunctions.Error(message: $"Not supported third party tool ('{notSupportedEngineeringSystem}') identified in TCI data.");
        }
    }
}
