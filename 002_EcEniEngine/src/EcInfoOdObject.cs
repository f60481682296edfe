using System.Xml;
using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// An object of an object dictionary (index, name, type, values, flags).
    /// </summary>
    public class EcInfoOdObject
    {
        public EcInfoOdObject(EcInfoOd od)
        {
            ObjectDictionary = od;
        }

        internal EcInfoOd ObjectDictionary { get; private set; }

        public uint Index { get; set; }
        public string Name { get; set; }
        public string TypeName { get; set; }
        public uint BitSize { get; set; }
        public EcInfoOdObjectInfo Info { get; set; }
        public EcInfoOdFlags Flags { get; set; }
        public bool DependOnSlot { get; set; }
        public bool DependOnSlotGroup { get; set; }

        /// <summary>
        /// Copy with the index moved by the increment (relocation of a module object).
        /// </summary>
        internal EcInfoOdObject Clone(EcInfoOd od, uint indexIncrement)
        {
            // Shallow copy: Info and Flags stay shared with the source object, so changing them
            // through the copy also changes the original.
            var obj = (EcInfoOdObject)MemberwiseClone();
            obj.ObjectDictionary = od;
            // Example: index 0x6000 with increment 0x10 gives 0x6010.
            obj.Index += indexIncrement;
            return obj;
        }

        internal static EcInfoOdObject DeserializeXml(EcSerializationInfo serInfo, EcInfoOd od, XPathNavigator node)
        {
            var indexNode = node.SelectSingleNode("Index");
            var obj = new EcInfoOdObject(od)
            {
                Index = EcXmlUtility.ParseHexInt(serInfo, indexNode),
                Name = EcInfoSlave.ReadName(node, serInfo == null ? null : serInfo.LanguageTag),
                TypeName = EcXmlUtility.GetText(node, "Type"),
                BitSize = EcXmlUtility.GetUint(node, "BitSize") ?? 0,
                DependOnSlot = EcXmlUtility.GetBool(indexNode, "@DependOnSlot") ?? false,
                DependOnSlotGroup = EcXmlUtility.GetBool(indexNode, "@DependOnSlotGroup") ?? false
            };
            // An index equal to uint.MaxValue is reported as an ESI error and replaced by 0, so
            // that value is never kept.
            if (obj.Index == uint.MaxValue)
            {
                // The report points at the Index element when it exists, else at the object.
                EcXmlUtility.ReportEsiError(serInfo, indexNode ?? node, "Dictionary.Object.Index");
                obj.Index = 0;
            }
            var info = node.SelectSingleNode("Info");
            if (info != null)
                obj.Info = EcInfoOdObjectInfo.DeserializeXml(info);
            var flags = node.SelectSingleNode("Flags");
            // Flags are never null after reading. An object without a Flags element gets default
            // flags.
            obj.Flags = flags == null ? new EcInfoOdFlags() : EcInfoOdFlags.DeserializeXml(flags);
            return obj;
        }

        internal void SerializeToXml(XmlWriter writer)
        {
            writer.WriteStartElement("Object");
            writer.WriteStartElement("Index");
            // Slot attributes are written only when true, and before the index text, since
            // attributes must precede content.
            if (DependOnSlot)
                EcXmlUtility.WriteAttr(writer, "DependOnSlot", true);
            if (DependOnSlotGroup)
                EcXmlUtility.WriteAttr(writer, "DependOnSlotGroup", true);
            // The index is written with four hex digits.
            writer.WriteString(EcXmlUtility.ToHex(Index, 4));
            writer.WriteEndElement();
            writer.WriteElementString("Name", Name ?? "");
            writer.WriteElementString("Type", TypeName ?? "");
            EcXmlUtility.WriteElement(writer, "BitSize", BitSize);
            if (Info != null)
                Info.SerializeToXml(writer);
            if (Flags != null)
                Flags.SerializeToXml(writer);
            writer.WriteEndElement();
        }
    }
}
