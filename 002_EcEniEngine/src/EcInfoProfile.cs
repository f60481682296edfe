using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// A device profile of the ESI (Profile element): profile number, channels, object dictionary
    /// and diagnosis messages (inline or from referenced files).
    /// </summary>
    public class EcInfoProfile
    {
        public uint? ProfileNo { get; set; }
        public uint? ChannelCount { get; set; }
        public string DictionaryFile { get; set; }
        public string DiagFile { get; set; }
        public EcInfoOd ObjectDictionary { get; set; }
        public Dictionary<uint, string> DiagMessages { get; set; }

        public EcInfoProfileId ProfileId
        {
            get
            {
                // A missing ProfileNo counts as 0, which gives ENoProfile.
                switch (ProfileNo ?? 0)
                {
                    case 402:
                        return EcInfoProfileId.ECia402;
                    case 5001:
                        return EcInfoProfileId.EMdp5001;
                    default:
                        return EcInfoProfileId.ENoProfile;
                }
            }
        }

        /// <summary>
        /// Copy whose objects are moved by the increments of their slot dependency.
        /// </summary>
        internal EcInfoProfile Relocate(uint slotIncrement, uint groupIncrement)
        {
            // MemberwiseClone shares DiagMessages and the other references with this profile; only
            // the object dictionary is rebuilt.
            var profile = (EcInfoProfile)MemberwiseClone();
            if (ObjectDictionary != null)
            {
                var od = new EcInfoOd();
                foreach (var type in ObjectDictionary.DataTypes)
                    od.DataTypes[type.Key] = type.Value;
                foreach (var obj in ObjectDictionary.Objects.Values)
                {
                    // DependOnSlot takes precedence over DependOnSlotGroup when both are set.
                    // Objects are keyed by their moved index, so a later object landing on the
                    // same index replaces an earlier one.
                    var moved = obj.Clone(od, obj.DependOnSlot ? slotIncrement : obj.DependOnSlotGroup ? groupIncrement : 0);
                    od.Objects[moved.Index] = moved;
                }
                profile.ObjectDictionary = od;
            }
            return profile;
        }

        /// <summary>
        /// Reads the profile; dictionary and diagnosis files are taken from the references of the
        /// ESI device when given.
        /// </summary>
        internal static EcInfoProfile DeserializeXml(EcSerializationInfo serInfo, XPathNavigator node, EcDeviceData deviceData)
        {
            var profile = new EcInfoProfile
            {
                ProfileNo = EcXmlUtility.GetUint(node, "ProfileNo"),
                ChannelCount = EcXmlUtility.GetUint(node, "ChannelCount"),
                DictionaryFile = EcXmlUtility.GetText(node, "DictionaryFile"),
                DiagFile = EcXmlUtility.GetText(node, "DiagFile")
            };
            var dictionary = node.SelectSingleNode("Dictionary");
            // An inline Dictionary takes precedence over DictionaryFile. The file is used only
            // when deviceData is given and a reference with that name has a loaded node; otherwise
            // ObjectDictionary stays null.
            if (dictionary != null)
                profile.ObjectDictionary = EcInfoOd.DeserializeXml(serInfo, dictionary);
            else if (profile.DictionaryFile != null && deviceData != null)
            {
                // The name goes through FixPlatformPath and is then compared exactly with the
                // reference file names.
                var file = EcXmlUtility.FixPlatformPath(profile.DictionaryFile);
                var reference = deviceData.ObjectDictionaryReferences.FirstOrDefault(r => r.Filename == file && r.XmlNode != null);
                if (reference != null)
                    profile.ObjectDictionary = EcInfoOd.DeserializeXml(serInfo, reference.XmlNode);
            }
            var messages = node.SelectSingleNode("DiagMessages");
            // Inline DiagMessages take precedence over DiagFile.
            if (messages == null && profile.DiagFile != null && deviceData != null)
            {
                var file = EcXmlUtility.FixPlatformPath(profile.DiagFile);
                var reference = deviceData.DiagFileReferences.FirstOrDefault(r => r.Filename == file && r.XmlNode != null);
                if (reference != null)
                    messages = reference.XmlNode;
            }
            if (messages != null)
            {
                profile.DiagMessages = new Dictionary<uint, string>();
                var it = messages.Select("DiagMessage");
                while (it.MoveNext())
                {
                    var id = EcXmlUtility.GetUint(it.Current, "TextId");
                    // Messages without a TextId are skipped. With duplicate ids, the last one
                    // wins.
                    if (id.HasValue)
                        profile.DiagMessages[id.Value] = ReadMessageText(it.Current, serInfo == null ? null : serInfo.LanguageTag);
                }
            }
            return profile;
        }

        static string ReadMessageText(XPathNavigator node, string languageTag)
        {
            string first = null;
            var it = node.Select("MessageText");
            while (it.MoveNext())
            {
                // The first text is the fallback when no LcId matches or no language tag is given.
                // The result is "" when there is no text at all.
                if (first == null)
                    first = it.Current.Value;
                if (languageTag != null && it.Current.GetAttribute("LcId", "") == languageTag)
                    return it.Current.Value;
            }
            return first ?? "";
        }

        internal void SerializeToXml(XmlWriter writer)
        {
            writer.WriteStartElement("Profile");
            // DictionaryFile and DiagFile are not written; their contents are written inline, so
            // reading back uses the inline path.
            EcXmlUtility.WriteElement(writer, "ProfileNo", ProfileNo);
            EcXmlUtility.WriteElement(writer, "ChannelCount", ChannelCount);
            if (ObjectDictionary != null)
                ObjectDictionary.SerializeToXml(writer);
            if (DiagMessages != null)
            {
                writer.WriteStartElement("DiagMessages");
                foreach (var message in DiagMessages)
                {
                    writer.WriteStartElement("DiagMessage");
                    // TextId is written as 4 hex digits.
                    writer.WriteElementString("TextId", EcXmlUtility.ToHex(message.Key, 4));
                    writer.WriteElementString("MessageText", message.Value ?? "");
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}
