using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// A slot type of a modular device (Slots/Slot): how often it can be used and which modules fit.
    /// </summary>
    public class EcInfoSlot
    {
        /// <summary>
        /// One module ident a slot accepts; Default marks the module proposed for the slot.
        /// </summary>
        public class ModuleIdent
        {
            public uint Ident { get; set; }
            public bool Default { get; set; }
        }

        public class ModuleClass
        {
            public string Name { get; set; }
            public byte[] ImageData { get; set; }
        }

        public EcInfoSlot()
        {
            ModuleIdents = new List<ModuleIdent>();
            ModuleClasses = new List<ModuleClass>();
        }

        public string Name { get; set; }
        public uint MinInstances { get; set; }
        public uint MaxInstances { get; set; }
        public uint SlotGroup { get; set; }
        public uint SlotPdoIncrement { get; set; }
        public uint SlotIndexIncrement { get; set; }
        public uint SlotGroupPdoIncrement { get; set; }
        public uint SlotGroupIndexIncrement { get; set; }
        public byte[] ImageData { get; set; }
        public List<ModuleIdent> ModuleIdents { get; private set; }
        public List<ModuleClass> ModuleClasses { get; private set; }

        /// <summary>
        /// The slot names no modules or classes, so any module of the device fits.
        /// </summary>
        public bool AnyModule
        {
            get { return ModuleIdents.Count == 0 && ModuleClasses.Count == 0; }
        }

        /// <summary>
        /// A null module never fits. A slot listing no idents and no classes takes any module.
        /// Otherwise a matching ident or a matching class name is enough, and a module without a
        /// class can only match by ident.
        /// </summary>
        public bool IsModuleAllowed(EcInfoModule module)
        {
            if (module == null)
                return false;
            if (AnyModule)
                return true;
            return ModuleIdents.Any(m => m.Ident == module.ModuleIdent) ||
                   (module.ModuleClass != null && ModuleClasses.Any(c => c.Name == module.ModuleClass));
        }

        /// <summary>
        /// The four increment attributes fall back to the list's values, so the list's own
        /// attributes must be read before its slots. A missing MinInstances gives 0 and a missing
        /// MaxInstances gives 1.
        /// </summary>
        internal static EcInfoSlot DeserializeXml(XPathNavigator node, EcInfoSlotList list)
        {
            var slot = new EcInfoSlot
            {
                Name = EcInfoSlave.ReadName(node, null),
                MinInstances = EcXmlUtility.GetUint(node, "@MinInstances") ?? 0,
                MaxInstances = EcXmlUtility.GetUint(node, "@MaxInstances") ?? 1,
                SlotGroup = EcXmlUtility.GetUint(node, "@SlotGroup") ?? 0,
                SlotPdoIncrement = EcXmlUtility.GetUint(node, "@SlotPdoIncrement") ?? list.SlotPdoIncrement,
                SlotIndexIncrement = EcXmlUtility.GetUint(node, "@SlotIndexIncrement") ?? list.SlotIndexIncrement,
                SlotGroupPdoIncrement = EcXmlUtility.GetUint(node, "@SlotGroupPdoIncrement") ?? list.SlotGroupPdoIncrement,
                SlotGroupIndexIncrement = EcXmlUtility.GetUint(node, "@SlotGroupIndexIncrement") ?? list.SlotGroupIndexIncrement,
                ImageData = EcXmlUtility.EncodeImage(EcXmlUtility.GetText(node, "ImageData16x14"))
            };
            var it = node.Select("ModuleIdent");
            while (it.MoveNext())
            {
                var ident = EcXmlUtility.ParseHexInt(it.Current.Value);
                // ParseHexInt gives uint.MaxValue for unreadable text, so such idents are skipped.
                // An ident written as #xFFFFFFFF equals that value and is skipped as well.
                if (ident != uint.MaxValue)
                    slot.ModuleIdents.Add(new ModuleIdent { Ident = ident, Default = EcXmlUtility.GetBool(it.Current, "@Default") ?? false });
            }
            it = node.Select("ModuleClass");
            while (it.MoveNext())
            {
                // The Class attribute names the class. Without it, the element text is the name.
                var name = it.Current.GetAttribute("Class", "");
                slot.ModuleClasses.Add(new ModuleClass
                {
                    Name = string.IsNullOrEmpty(name) ? it.Current.Value : name,
                    ImageData = EcXmlUtility.EncodeImage(EcXmlUtility.GetText(it.Current, "ImageData16x14"))
                });
            }
            return slot;
        }

        internal void SerializeToXml(XmlWriter writer)
        {
            writer.WriteStartElement("Slot");
            EcXmlUtility.WriteAttr(writer, "MinInstances", MinInstances);
            EcXmlUtility.WriteAttr(writer, "MaxInstances", MaxInstances);
            EcXmlUtility.WriteAttr(writer, "SlotGroup", SlotGroup);
            EcXmlUtility.WriteAttr(writer, "SlotPdoIncrement", SlotPdoIncrement);
            EcXmlUtility.WriteAttr(writer, "SlotIndexIncrement", SlotIndexIncrement);
            EcXmlUtility.WriteAttr(writer, "SlotGroupPdoIncrement", SlotGroupPdoIncrement);
            EcXmlUtility.WriteAttr(writer, "SlotGroupIndexIncrement", SlotGroupIndexIncrement);
            // Attributes must be written before any child element, so Name comes after them.
            writer.WriteElementString("Name", Name ?? "");
            foreach (var ident in ModuleIdents)
            {
                writer.WriteStartElement("ModuleIdent");
                // Default is written only when set, because reading treats a missing attribute as
                // false.
                if (ident.Default)
                    EcXmlUtility.WriteAttr(writer, "Default", true);
                // Eight hex digits, e.g. 4660 becomes "#x00001234".
                writer.WriteString(EcXmlUtility.ToHex(ident.Ident, 8));
                writer.WriteEndElement();
            }
            foreach (var moduleClass in ModuleClasses)
                writer.WriteElementString("ModuleClass", moduleClass.Name ?? "");
            // Nothing is written for a null image.
            EcXmlUtility.WriteElement(writer, "ImageData16x14", ImageData);
            writer.WriteEndElement();
        }
    }
}
