/*
 * Exception for a failed TCI read; each constructor writes to the error log when called, the
 * wrapping one logging the wrapped exception and then its inner exception.
 */
using System;
using Pelnolia.VPSystem.VPManagement.Logging;

namespace Pelnolia.ToolJunction.DataProvider.Tci.Exceptions
{
    public class VPTciDataDeserializationException : Exception
    {
        public VPTciDataDeserializationException(Exception exception) : base(exception.Message, exception.InnerException)
        {
            VPLoggingFunctions.Error(message: $"{exception}{Environment.NewLine}{exception.InnerException}");
        }

        public VPTciDataDeserializationException()
        {
            VPLoggingFunctions.Error(message: Message);
        }
    }
}
