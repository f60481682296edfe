using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// A PDO of the ESI (RxPdo/TxPdo): its assignment to a sync manager and its entries.
    /// </summary>
    public class EcInfoPdo
    {
        public EcInfoPdo(EcPdoType type)
        {
            Type = type;
            PdoEntries = new List<EcInfoPdoEntry>();
            Exclude = new List<EcInfoPdoExclude>();
            ExcludedSm = new List<uint>();
        }

        public EcPdoType Type { get; set; }
        public uint Index { get; set; }
        public string Name { get; set; }
        public bool Fixed { get; set; }
        public bool? Mandatory { get; set; }
        public bool? Virtual { get; set; }
        public uint? Sm { get; set; }
        public uint? Su { get; set; }
        public int? OsFac { get; set; }
        public uint? OsIndexInc { get; set; }
        public bool DependOnSlot { get; set; }
        public bool DependOnSlotGroup { get; set; }
        public bool OverwrittenByModule { get; set; }

        /// <summary>
        /// Generated from a module of a modular device (not part of the ESI device itself).
        /// </summary>
        public bool MdpGenerated { get; set; }

        public List<EcInfoPdoExclude> Exclude { get; private set; }
        public List<uint> ExcludedSm { get; set; }
        public List<EcInfoPdoEntry> PdoEntries { get; private set; }

        /// <summary>
        /// Place of this PDO in the process image, set by the last layout.
        /// </summary>
        public EcDependencyPdo Dependency { get; internal set; }

        /// <summary>
        /// Sum of the entry bit lengths; set by CalcBitLen.
        /// </summary>
        public uint BitLen { get; set; }

        public void CalcBitLen()
        {
            // Summed as long so the addition itself cannot wrap. For example, entries of 16, 8 and
            // 8 bits give a BitLen of 32.
            BitLen = (uint)PdoEntries.Sum(e => (long)e.BitLen);
        }

        /// <summary>
        /// Deep copy; the index and the entry indexes are moved by the given increments.
        /// </summary>
        internal EcInfoPdo Clone(uint indexIncrement = 0, uint entryIncrement = 0)
        {
            // MemberwiseClone shares references with this PDO, including Dependency. The three
            // lists are replaced below so that changing the copy leaves this PDO untouched.
            var pdo = (EcInfoPdo)MemberwiseClone();
            // The PDO index moves whatever its own DependOnSlot flags say; the caller chooses the
            // increment.
            pdo.Index += indexIncrement;
            // Excludes always move by the PDO increment so they still name PDOs of the same copy.
            // For example, 0x1A00 excluding 0x1A01, with increment 0x10, becomes 0x1A10 excluding
            // 0x1A11.
            pdo.Exclude = Exclude.Select(e => new EcInfoPdoExclude { Index = e.Index + indexIncrement }).ToList();
            pdo.ExcludedSm = new List<uint>(ExcludedSm);
            // Only entries flagged as slot or slot group dependent are moved. The others keep
            // their index, and gaps (index 0) never move.
            pdo.PdoEntries = PdoEntries.Select(e => e.Clone(e.DependOnSlot || e.DependOnSlotGroup ? entryIncrement : 0)).ToList();
            return pdo;
        }

        public static List<EcInfoPdo> DeserializeXml(EcSerializationInfo serInfo, EcPdoType type, XPathNodeIterator pdoIt)
        {
            var list = new List<EcInfoPdo>();
            while (pdoIt.MoveNext())
                list.Add(DeserializeXml(serInfo, pdoIt.Current, type));
            return list;
        }

        internal static EcInfoPdo DeserializeXml(EcSerializationInfo serInfo, XPathNavigator node, EcPdoType type)
        {
            var pdo = new EcInfoPdo(type);
            // The Type attribute overrides the direction passed in.
            if (node.GetAttribute("Type", "") == "SafetyParaMapping")
                pdo.Type = EcPdoType.ESafetyParaMapping;
            var indexNode = node.SelectSingleNode("Index");
            pdo.Index = EcXmlUtility.ParseHexInt(serInfo, indexNode);
            // uint.MaxValue is the parse failure value. The error is reported against the Index
            // node, or the PDO node when Index is missing, and reading continues with index 0.
            if (pdo.Index == uint.MaxValue)
            {
                EcXmlUtility.ReportEsiError(serInfo, indexNode ?? node, "Pdo.Index");
                pdo.Index = 0;
            }
            pdo.DependOnSlot = EcXmlUtility.GetBool(indexNode, "@DependOnSlot") ?? false;
            pdo.DependOnSlotGroup = EcXmlUtility.GetBool(indexNode, "@DependOnSlotGroup") ?? false;
            pdo.Name = EcInfoSlave.ReadName(node, serInfo == null ? null : serInfo.LanguageTag);
            pdo.Fixed = EcXmlUtility.GetBool(node, "@Fixed") ?? false;
            pdo.Mandatory = EcXmlUtility.GetBool(node, "@Mandatory");
            pdo.Virtual = EcXmlUtility.GetBool(node, "@Virtual");
            pdo.Sm = EcXmlUtility.GetUint(node, "@Sm");
            pdo.Su = EcXmlUtility.GetUint(node, "@Su");
            pdo.OsFac = EcXmlUtility.GetInt(node, "@OSFac");
            pdo.OsIndexInc = EcXmlUtility.GetUint(node, "@OSIndexInc");
            pdo.OverwrittenByModule = EcXmlUtility.GetBool(node, "@OverwrittenByModule") ?? false;
            pdo.MdpGenerated = EcXmlUtility.GetBool(node, "@MdpGenerated") ?? false;
            var it = node.Select("Exclude");
            while (it.MoveNext())
            {
                // Exclude values that fail to parse are dropped without a report, unlike the PDO
                // index.
                var index = EcXmlUtility.ParseHexInt(it.Current.Value);
                if (index != uint.MaxValue)
                    pdo.Exclude.Add(new EcInfoPdoExclude { Index = index });
            }
            it = node.Select("ExcludedSm");
            while (it.MoveNext())
            {
                var sm = EcXmlUtility.ParseHexInt(it.Current.Value);
                if (sm != uint.MaxValue)
                    pdo.ExcludedSm.Add(sm);
            }
            it = node.Select("Entry");
            while (it.MoveNext())
                pdo.PdoEntries.Add(EcInfoPdoEntry.DeserializeXml(serInfo, it.Current));
            // BitLen is computed once from the entries read here. It must be recalculated after
            // the entries change.
            pdo.CalcBitLen();
            return pdo;
        }

        internal void SerializeToXml(XmlWriter writer)
        {
            // EInput becomes TxPdo. EOutput and ESafetyParaMapping are both written as RxPdo, and
            // the Type attribute restores the safety type on reading.
            writer.WriteStartElement(Type == EcPdoType.EInput ? "TxPdo" : "RxPdo");
            if (Type == EcPdoType.ESafetyParaMapping)
                writer.WriteAttributeString("Type", "SafetyParaMapping");
            // False flags are left out; reading treats a missing attribute as false, so the value
            // survives a round trip.
            if (Fixed)
                EcXmlUtility.WriteAttr(writer, "Fixed", true);
            // A null Mandatory or Virtual stays absent, so it reads back as null.
            EcXmlUtility.WriteOptionalBoolAttr(writer, "Mandatory", Mandatory);
            EcXmlUtility.WriteOptionalBoolAttr(writer, "Virtual", Virtual);
            EcXmlUtility.WriteAttr(writer, "Sm", Sm);
            EcXmlUtility.WriteAttr(writer, "Su", Su);
            EcXmlUtility.WriteAttr(writer, "OSFac", OsFac);
            EcXmlUtility.WriteAttr(writer, "OSIndexInc", OsIndexInc);
            if (OverwrittenByModule)
                EcXmlUtility.WriteAttr(writer, "OverwrittenByModule", true);
            if (MdpGenerated)
                EcXmlUtility.WriteAttr(writer, "MdpGenerated", true);
            writer.WriteStartElement("Index");
            if (DependOnSlot)
                EcXmlUtility.WriteAttr(writer, "DependOnSlot", true);
            if (DependOnSlotGroup)
                EcXmlUtility.WriteAttr(writer, "DependOnSlotGroup", true);
            // The index is written as 4 hex digits, after the Index attributes.
            writer.WriteString(EcXmlUtility.ToHex(Index, 4));
            writer.WriteEndElement();
            EcXmlUtility.WriteElement(writer, "Name", Name ?? "");
            foreach (var exclude in Exclude)
                writer.WriteElementString("Exclude", EcXmlUtility.ToHex(exclude.Index, 4));
            foreach (var sm in ExcludedSm)
                EcXmlUtility.WriteElement(writer, "ExcludedSm", sm);
            foreach (var entry in PdoEntries)
                entry.SerializeToXml(writer);
            writer.WriteEndElement();
        }
    }
}
