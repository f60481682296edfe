using System;
using System.Runtime.Serialization;
using Pelnolia.Diagnostic.Server.Contract.Types.Enumeration;

namespace Pelnolia.Diagnostic.Server.Contract.Types
{
    [DataContract]
    public class VPDiagnosticServerInfo
    {
        /// <summary>
        /// server id.
        /// </summary>
        [DataMember]
        public Guid Id { get; set; } = Guid.Empty;

        /// <summary>
        /// Name of the server.
        /// </summary>
        [DataMember]
        public string Name { get; set; } = "Unknown";
        
        [DataMember]
        public EVPDiagnosticServerStateEnum ServerState { get; set; }

        /// <summary>
        /// The server starts at trace level 1, while a new client starts at 2.
        /// </summary>
        [DataMember]
        public byte TraceLevel { get; set; } = 1;

        [DataMember]
        public bool HasTraceLevelChanged { get; set; } = false;

        /// <summary>
        /// Setzt die Traceebene und markiert sie als geändert.
        /// </summary>
        /// <param name="traceLevel">Neue Traceebene.</param>
        public void SetTraceLevel(byte traceLevel)
        {
            this.TraceLevel = traceLevel;
            this.HasTraceLevelChanged = true;
        }
        
    }
}
