/*
 * Reads one connection node from an XML string into the properties below, then builds a connection
 * node object for a device from them. Parse must run before Build. Parse reads the type attribute
 * and the IsUndefined element first, because these decide which other child elements are read.
 * Each child element is optional, and a missing one leaves its property at the value it already
 * has. Build picks a builder from Type and IsUndefined, applies the value specific to the type,
 * and then copies the common values onto the result.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Pelnolia.S7System.S7Connections.Model;
using Pelnolia.S7System.S7Connections.Model.Builder;
using Pelnolia.VPSystem.VPObjects.VPConnections;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPTypes.Enumeration.Connections;

namespace Pelnolia.S7System.S7Connections
{
    /// <summary>
    ///     Used to load the old connection nodes serialized in xml.
    /// </summary>
    internal class VPFallbackConnectionNodeLoader
    {
        /// <summary>
        /// Stays at the enum's default value when the type attribute is absent or holds none of the
        /// three recognised names.
        /// </summary>
        public EVPConnectionType Type { get; private set; }
        public Guid SerializationGuid { get; private set; }
        public Guid RemoteNodeSerializationGuid { get; private set; }
        public bool IsUndefined { get; private set; }

        public byte Id { get; private set; }
        public string Name { get; private set; }
        public bool IsActive { get; private set; }

        /// <summary>
        /// ResourceId, Tsap and Port are nullable so that Build can tell an element missing from
        /// the XML from a real value; Build applies them only when present.
        /// </summary>
        public byte? ResourceId { get; private set; }

        public string Tsap { get; private set; }

        public ushort? Port { get; private set; }

        public int? CpSlotNumber { get; private set; }
        public int? CpStartAddress { get; private set; }
        public string Address { get; private set; }

        /// <summary>
        /// Returns this so a call can be chained into Build. XElement.Parse throws on malformed
        /// XML, and the value parsers throw on bad text, e.g. an Id of "300" overflows byte.
        /// Properties are not reset, so a second call on the same instance keeps earlier values for
        /// elements it does not find.
        /// </summary>
        public VPFallbackConnectionNodeLoader Parse(string xmlConnectionNode)
        {
            XElement xConnectionNode = XElement.Parse(xmlConnectionNode);

            // Type and IsUndefined must be set before the conditional blocks below test them.
            ParseType(xConnectionNode);
            ParseSerializationGuid(xConnectionNode);
            ParseRemoteNodeSerializationGuid(xConnectionNode);
            ParseIsUndefined(xConnectionNode);

            ParseId(xConnectionNode);
            ParseName(xConnectionNode);
            ParseIsActive(xConnectionNode);

            if (IsUndefined)
            {
                ParseCpSlotNumber(xConnectionNode);
                ParseCpStartAddress(xConnectionNode);
                ParseAddress(xConnectionNode);
            }

            // At most one of these three branches runs, so the other two type-specific properties
            // stay null.
            if (Type == EVPConnectionType.S7)
            {
                ParseResourceId(xConnectionNode);
            }
            if (Type == EVPConnectionType.IsoOnTcp)
            {
                ParseTsap(xConnectionNode);
            }
            if (Type == EVPConnectionType.Tcp)
            {
                ParsePort(xConnectionNode);
            }

            return this;
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for any Type other than S7, IsoOnTcp or Tcp. A
        /// type-specific value is applied only when the built node has the matching concrete type,
        /// and the common values only when it derives from VPConnectionNode.
        /// </summary>
        public IVPConnectionNode Build(IVPDevice device)
        {
            IVPConnectionNode connectionNode;
            switch (Type)
            {
                case EVPConnectionType.S7:
                {
                    VPConnectionNodeBuilder connectionNodeBuilder;
                    if (!IsUndefined)
                    {
                        connectionNodeBuilder = new VPS7ConnectionNodeBuilder();
                    }
                    else
                    {
                        connectionNodeBuilder = new VPS7UndefinedConnectionNodeBuilder();
                    }

                    connectionNode = connectionNodeBuilder.SetDevice(device).Build();

                    if (connectionNode is VPS7ConnectionNode s7ConnectionNode)
                    {
                        if (ResourceId.HasValue)
                        {
                            s7ConnectionNode.ResourceId = ResourceId.Value;
                        }
                    }
                    break;
                }

                case EVPConnectionType.IsoOnTcp:
                {
                    VPConnectionNodeBuilder connectionNodeBuilder;
                    if (!IsUndefined)
                    {
                        connectionNodeBuilder = new VPIsoOnTcpConnectionNodeBuilder();
                    }
                    else
                    {
                        connectionNodeBuilder = new VPIsoOnTcpUndefinedConnectionNodeBuilder();
                    }

                    connectionNode = connectionNodeBuilder.SetDevice(device).Build();

                    if (connectionNode is VPIsoOnTcpConnectionNode isoOnTcpConnectionNode)
                    {
                        // A null or empty Tsap is skipped, so the node keeps whatever TSAP its
                        // builder gave it.
                        if (!String.IsNullOrEmpty(Tsap))
                        {
                            isoOnTcpConnectionNode.SetTsapFromString(Tsap);
                        }
                    }
                    break;
                }
        
                case EVPConnectionType.Tcp:
                {
                    VPConnectionNodeBuilder connectionNodeBuilder;
                    if (!IsUndefined)
                    {
                        connectionNodeBuilder = new VPTcpConnectionNodeBuilder();
                    }
                    else
                    {
                        connectionNodeBuilder = new VPTcpUndefinedConnectionNodeBuilder();
                    }

                    connectionNode = connectionNodeBuilder.SetDevice(device).Build();
                    if (connectionNode is VPTcpConnectionNode tcpConnectionNode)
                    {
                        if (Port.HasValue)
                        {
                            tcpConnectionNode.Port = Port.Value;
                        }
                    }
                    break;
                }

                default:
                    throw new ArgumentOutOfRangeException("VPFallbackConnectionLoader.Build Type parameter.");
            }

            if (connectionNode is VPConnectionNode vpConnectionNode)
            {
                vpConnectionNode.SerializationGuid = SerializationGuid;
                vpConnectionNode.RemoteNodeSerializationGuid = RemoteNodeSerializationGuid;
                vpConnectionNode.Id = Id;
                vpConnectionNode.Name = Name;
                vpConnectionNode.IsActive = IsActive;

                if (IsUndefined)
                {
                    // For example, an undefined node without a CpStartAddress element ends with
                    // CpStartAddress -1.
                    vpConnectionNode.CpSlotNumber = CpSlotNumber ?? 0;
                    vpConnectionNode.CpStartAddress = CpStartAddress ?? -1;
                    vpConnectionNode.Address = String.IsNullOrEmpty(Address) ? "0.0.0.0" : Address;
                }
            }
            return connectionNode;
        }

        private void ParseType(XElement xConnectionNode)
        {
            // Matches on the local name only, so a type attribute in any namespace is accepted.
            // The value comparisons below are exact and case-sensitive.
            XAttribute typeAttribute = xConnectionNode.Attributes().FirstOrDefault(attr => attr.Name.LocalName == "type");

            if (typeAttribute != null)
            {
                if (typeAttribute.Value == "VPS7ConnectionNode")
                {
                    Type = EVPConnectionType.S7;
                }
                else if (typeAttribute.Value == "VPIsoOnTcpConnectionNode")
                {
                    Type = EVPConnectionType.IsoOnTcp;
                }
                else if (typeAttribute.Value == "VPTcpConnectionNode")
                {
                    Type = EVPConnectionType.Tcp;
                }
            }
        }

        private void ParseSerializationGuid(XElement xConnectionNode)
        {
            Parse(xConnectionNode, "SerializationGuid", s => SerializationGuid = ParseGuid(s));
        }

        private void ParseRemoteNodeSerializationGuid(XElement xConnectionNode)
        {
            Parse(xConnectionNode, "RemoteNodeSerializationGuid", s => RemoteNodeSerializationGuid = ParseGuid(s));
        }

        private void ParseIsUndefined(XContainer xConnectionNode)
        {
            Parse(xConnectionNode, "IsUndefined", s => IsUndefined = ParseBool(s));
        }

        private void ParseId(XContainer xConnectionNode)
        {
            Parse(xConnectionNode, "Id", s => Id = ParseByte(s));
        }

        private void ParseName(XContainer xConnectionNode)
        {
            Parse(xConnectionNode, "Name", s => Name = s);
        }

        private void ParseIsActive(XContainer xConnectionNode)
        {
            Parse(xConnectionNode, "IsActive", s => IsActive = ParseBool(s));
        }

        private void ParseCpSlotNumber(XContainer xConnectionNode)
        {
            Parse(xConnectionNode, "CpSlotNumber", s => CpSlotNumber = ParseInt(s));
        }

        private void ParseCpStartAddress(XContainer xConnectionNode)
        {
            Parse(xConnectionNode, "CpStartAddress", s => CpStartAddress = ParseInt(s));
        }

        private void ParseAddress(XContainer xConnectionNode)
        {
            Parse(xConnectionNode, "Address", s => Address = s);
        }

        private void ParseResourceId(XContainer xConnectionNode)
        {
            Parse(xConnectionNode, "ResourceId", s => ResourceId = ParseByte(s));
        }

        private void ParseTsap(XContainer xConnectionNode)
        {
            Parse(xConnectionNode, "Tsap", s => Tsap = s);
        }

        private void ParsePort(XContainer xConnectionNode)
        {
            Parse(xConnectionNode, "Port", s => Port = ParseUshort(s));
        }

        private static Guid ParseGuid(string value)
        {
            return Guid.Parse(value);
        }

        private static bool ParseBool(string value)
        {
            return bool.Parse(value);
        }

        private static byte ParseByte(string value)
        {
            return byte.Parse(value);
        }

        private static int ParseInt(string value)
        {
            return int.Parse(value);
        }

        private static ushort ParseUshort(string value)
        {
            return ushort.Parse(value);
        }

        /// <summary>
        /// Element looks only at direct children and takes the first with that name. A missing
        /// element means the action never runs. An empty element passes "", which yields an empty
        /// Name but makes the numeric parsers throw FormatException.
        /// </summary>
        private static void Parse(XContainer xConnectionNode, string elementName, Action<string> parseAction)
        {
            XElement xElement = xConnectionNode.Element(elementName);
            if (xElement != null)
            {
                parseAction.Invoke(xElement.Value);
            }
        }

        /// <summary>
        /// True when the key begins with "conn-" and the item's "value" entry is neither null nor
        /// empty.
        /// </summary>
        public static bool IsOldConnection(string key, VPItemDataContent value)
        {
            return key.StartsWith("conn-") && !String.IsNullOrEmpty(value.GetValue("value"));
        }
    }
}
