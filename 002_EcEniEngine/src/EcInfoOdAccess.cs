using System.Xml;
using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// Access of an object dictionary entry (Access element with its state restrictions).
    /// </summary>
    public class EcInfoOdAccess
    {
        public EcInfoOdAccessFlags Flags { get; set; }
        public EcInfoOdAccessRestrictions ReadRestrictions { get; set; }
        public EcInfoOdAccessRestrictions WriteRestrictions { get; set; }

        /// <summary>
        /// Enum values are used as indices into this array, so the restriction enum must follow
        /// this order.
        /// </summary>
        static readonly string[] RestrictionNames = { "", "PreOp", "PreOp_SafeOp", "PreOp_Op", "SafeOp", "SafeOp_Op", "Op" };

        internal static EcInfoOdAccessRestrictions ParseRestrictions(string text)
        {
            // A null attribute is looked up as an empty string. Text not in the list gives
            // ENoRestrictions.
            var idx = System.Array.IndexOf(RestrictionNames, text ?? "");
            return idx < 0 ? EcInfoOdAccessRestrictions.ENoRestrictions : (EcInfoOdAccessRestrictions)idx;
        }

        /// <summary>
        /// Whether the entry can be read (or written) in the state.
        /// </summary>
        internal bool Allows(bool write, EcEniCoeOdEthercatState state)
        {
            // A write is refused for read-only entries and a read for write-only ones before any
            // state restriction is checked.
            if (write ? Flags == EcInfoOdAccessFlags.ERo : Flags == EcInfoOdAccessFlags.EWo)
                return false;
            var restriction = write ? WriteRestrictions : ReadRestrictions;
            // The name is looked up before the no-restriction check, so the enum value must lie
            // within the array.
            var name = RestrictionNames[(int)restriction];
            if (restriction == EcInfoOdAccessRestrictions.ENoRestrictions)
                return true;
            // For example, "PreOp_Op" allows PreOp and Op but not SafeOp. "PreOp_SafeOp" does not
            // allow Op, as it neither equals "Op" nor ends with "_Op".
            switch (state)
            {
                case EcEniCoeOdEthercatState.EPreop:
                    return name.Contains("PreOp");
                case EcEniCoeOdEthercatState.ESafeop:
                    return name.Contains("SafeOp");
                // Every state other than PreOp and SafeOp is treated as Op.
                default:
                    return name == "Op" || name.EndsWith("_Op");
            }
        }

        internal static EcInfoOdAccess DeserializeXml(XPathNavigator node)
        {
            EcInfoOdAccessFlags flags;
            // Any text other than "rw" or "wo", including empty text, gives read-only.
            switch (node.Value.Trim())
            {
                case "rw":
                    flags = EcInfoOdAccessFlags.ERw;
                    break;
                case "wo":
                    flags = EcInfoOdAccessFlags.EWo;
                    break;
                default:
                    flags = EcInfoOdAccessFlags.ERo;
                    break;
            }
            return new EcInfoOdAccess
            {
                Flags = flags,
                ReadRestrictions = ParseRestrictions(node.GetAttribute("ReadRestrictions", "")),
                WriteRestrictions = ParseRestrictions(node.GetAttribute("WriteRestrictions", ""))
            };
        }

        internal void SerializeToXml(XmlWriter writer)
        {
            writer.WriteStartElement("Access");
            // A restriction attribute is written only when it differs from ENoRestrictions, and
            // its absence reads back as ENoRestrictions.
            if (ReadRestrictions != EcInfoOdAccessRestrictions.ENoRestrictions)
                writer.WriteAttributeString("ReadRestrictions", RestrictionNames[(int)ReadRestrictions]);
            if (WriteRestrictions != EcInfoOdAccessRestrictions.ENoRestrictions)
                writer.WriteAttributeString("WriteRestrictions", RestrictionNames[(int)WriteRestrictions]);
            writer.WriteString(Flags == EcInfoOdAccessFlags.ERw ? "rw" : Flags == EcInfoOdAccessFlags.EWo ? "wo" : "ro");
            writer.WriteEndElement();
        }
    }
}
