using System;

namespace Pelnolia.VPSystem.VPException
{
    /// <summary>
    /// The constructors that take a message or inner exception pass a null sender to the base, as
    /// a singleton violation is raised from static code.
    /// </summary>
    [Serializable]
    public class VPSingletonException : VPSystemException
    {
        public VPSingletonException() : base()
        {
        }

        public VPSingletonException(string message) : base(null, String.Empty, message)
        {
        }

        public VPSingletonException(Exception innerException) : base(null, String.Empty, innerException)
        {
        }

        public VPSingletonException(string message, Exception innerException)
            : base(null, String.Empty, message, innerException)
        {
        }
    }
}
