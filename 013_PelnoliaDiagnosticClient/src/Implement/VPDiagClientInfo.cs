using System;
using Pelnolia.Diagnostic.Server.Contract.Types.Interfaces;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.Diagnostic.Client.Implement
{
    /// <summary>
    /// Client identity; each new instance gets its own random Id unless one is set.
    /// </summary>
    public class VPDiagClientInfo : IVPClientInfo
    {
        #region Property

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public virtual Guid Id { get; set; } = Guid.NewGuid();

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public virtual string Name { get; set; }

        /// <summary>
        /// Gets or sets the type of the name.
        /// </summary>
        /// <value>The type of the name.</value>
        public virtual string TypeName { get; set; }

        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <value>The context.</value>
        public virtual string Context { get; set; }

        /// <summary>
        /// Gets or sets the log in time.
        /// </summary>
        /// <value>The log in time.</value>
        public virtual DateTime LogInTime { get; set; }

        /// <summary>
        /// Gets or sets the log out time.
        /// </summary>
        /// <value>The log out time.</value>
        public virtual DateTime LogOutTime { get; set; }

        /// <summary>
        /// Starts at Information. Providers copy this into a byte, so the enum values must fit in 0
        /// to 255.
        /// </summary>
        public virtual EVPTraceLevel TraceLevel
        {
            get => _traceLevel;
            set
            {
                // Setting the same value is ignored; nothing else happens on a change.
                if (Equals(_traceLevel, value))
                {
                    return;
                }
                _traceLevel = value;
            }
        }

        private EVPTraceLevel _traceLevel = EVPTraceLevel.Information;

        #endregion Property
    }
}
