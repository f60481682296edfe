/*
 * Carries the identity and trace settings that a client sends with its telegrams, and gives every
 * member a default value.
 */
using System;
using System.Runtime.Serialization;
using Pelnolia.Diagnostic.Server.Contract.Types.Enumeration;
using Pelnolia.Diagnostic.Server.Contract.Types.Interfaces;

namespace Pelnolia.Diagnostic.Server.Contract.Types
{
    [DataContract]
    public class VPDiagnosticClientInfo : IVPClientInfo
    {
        /// <summary>
        /// client id.
        /// </summary>
        [DataMember]
        public Guid Id { get; set; } = Guid.Empty;

        /// <summary>
        /// Name of the current client/device.
        /// </summary>
        [DataMember]
        public string Name { get; set; } = "Unknown";

        /// <summary>
        /// Type name of the current client/device.
        /// </summary>
        [DataMember]
        public string TypeName { get; set; } = "Unknown";

        [DataMember]
        public string Context { get; set; } = "Unknown";

        /// <summary>
        /// Set to local time when the object is constructed. DataContractSerializer does not run
        /// initializers, so a deserialized instance keeps the sender's value.
        /// </summary>
        [DataMember]
        public DateTime LogInTime { get; set; } = DateTime.Now;

        /// <summary>
        /// Stays at DateTime.MinValue until it is assigned.
        /// </summary>
        [DataMember]
        public DateTime LogOutTime { get; set; } = DateTime.MinValue;

        [DataMember]
        public byte TraceLevel { get; set; } = 2;
    }
}
