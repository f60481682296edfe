/*
 * Holds one log record and renders it either as a display time string or as an XML message
 * element.
 */
using System;
using System.Xml.Linq;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPLogging
{
    public class VPLogEntry : IVPLogEntry
    {
        public string User { get; set; }
        public DateTime Time { get; set; }

        /// <summary>
        /// Millisecond is not zero-padded, so a time with 5 ms ends in ",5" rather than ",005"; the
        /// date and time parts follow the current culture.
        /// </summary>
        public string TimeFormat
            => $"{Time.ToShortDateString()} - {Time.ToLongTimeString()},{Time.Millisecond}";

        public string Message { get; set; }
        public string Level { get; set; }
        public uint Number { get; set; }

        public override string ToString() => Message;

        /// <summary>
        /// Builds a message element with level and frameworkUser attributes and a content child
        /// holding Message as text.
        /// </summary>
        public XElement ToStringXml()
        {
            return new XElement("message",
                new XAttribute("level", Level),
                new XAttribute("frameworkUser", User),
                new XElement("content", new XText(Message)));
        }

        public object[] VPDataManagement { get; set; }
    }
}
