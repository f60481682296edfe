using System;

namespace Pelnolia.VPSystem.VPException
{
    /// <summary>
    /// The constructors that take a message or inner exception pass a null sender to the base. Each
    /// then throws a plain Exception instead of completing construction.
    /// </summary>
    [Serializable]
    public class VPSingletonException : VPSystemException
    {
        public VPSingletonException() : base()
        {
        }

        public VPSingletonException(string message) : base(null, String.Empty, message)
        {
            throw new Exception(message);
        }

        public VPSingletonException(Exception innerException) : base(null, String.Empty, innerException)
        {
            throw new Exception(innerException.Message);
        }

        public VPSingletonException(string message, Exception innerException)
            : base(null, String.Empty, message, innerException)
        {
            throw new Exception(message, innerException);
        }
    }
}
