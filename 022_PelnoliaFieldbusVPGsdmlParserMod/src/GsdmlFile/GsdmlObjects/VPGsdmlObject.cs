/*
 * Provides the shared base for GSDML element wrappers. Each wrapper holds the owning file and an
 * XML element, and Parse copies attribute values from that element into properties. The
 * constructor calls Parse once, before any caller can assign RootObject, so derived overrides that
 * need RootObject return false at that point; callers then set RootObject and call Parse again.
 * The static helpers find descendants by local name regardless of XML namespace. They turn absent
 * or unparsable attributes into empty strings, false or zero instead of throwing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    public class VPGsdmlObject
    {
        public VPGsdmlFile OwnerGsdmlFile { get; set; }
        public XElement RootObject { get; set; }

        public VPGsdmlObject(VPGsdmlFile owner)
        {
            OwnerGsdmlFile = owner;

            Parse();
        }

        /// <summary>
        /// Base check only: returns false when there is no owner file or it has no loaded document.
        /// Every override calls this first and stops on false.
        /// </summary>
        public virtual bool Parse()
        {
            if (OwnerGsdmlFile == null || OwnerGsdmlFile.GsdmlDocument == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Yields the direct element children of the first descendant of RootObject named
        /// nodeLocalName, such as every item under a list element. Yields nothing when RootObject
        /// is null or no such descendant exists.
        /// </summary>
        protected IEnumerable<XElement> SelectRootNodes(string nodeLocalName)
        {
            XElement node = SelectElement(RootObject, nodeLocalName);
            if (node == null)
            {
                yield break;
            }

            foreach (XElement item in node.Nodes().OfType<XElement>())
            {
                yield return item;
            }
        }

        /// <summary>
        /// Searches descendants at any depth, not the element itself, and returns the first match
        /// in document order or null. Matching uses local-name(), so the namespace of the GSDML
        /// file does not affect the lookup.
        /// </summary>
        internal static XElement SelectElement(XElement xElement, string xpath)
        {
            if (xElement == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(xpath))
            {
                return null;
            }

            return xElement.XPathSelectElement(string.Format(".//*[local-name()='{0}']", xpath));
        }

        /// <summary>
        /// Looks the attribute up by unqualified name. A null element or an absent attribute gives
        /// an empty string, while a null or empty attribute name gives null.
        /// </summary>
        internal static string GetAttribute(XElement xElement, string attributeName)
        {
            if (xElement == null)
            {
                return string.Empty;
            }

            if (string.IsNullOrEmpty(attributeName))
            {
                return null;
            }

            XAttribute returnAttr = xElement.Attribute(attributeName);
            if (returnAttr == null)
            {
                return string.Empty;
            }

            return returnAttr.Value;
        }

        /// <summary>
        /// Only the exact text "false" or an empty or absent attribute yields false. Any other
        /// value, including "0" or "False", yields true.
        /// </summary>
        internal static bool GetAttributeAsBool(XElement xElement, string attributeName)
        {
            string attributeStr = GetAttribute(xElement, attributeName);
            if (string.IsNullOrEmpty(attributeStr))
            {
                return false;
            }

            if (attributeStr == "false")
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Uses a decimal parse with byte.TryParse. Absent text or a value it rejects, such as
        /// "300" or "0x10", yields 0.
        /// </summary>
        internal static byte GetAttributeAsUint8(XElement xElement, string attributeName)
        {
            string attributeStr = GetAttribute(xElement, attributeName);
            if (string.IsNullOrEmpty(attributeStr))
            {
                return 0;
            }

            byte retByte = 0;
            if (byte.TryParse(attributeStr, out retByte))
            {
                return retByte;
            }

            return 0;
        }

        /// <summary>
        /// Same rule as the byte reader over the range 0..65535, so "70000" yields 0.
        /// </summary>
        internal static ushort GetAttributeAsUint16(XElement xElement, string attributeName)
        {
            string attributeStr = GetAttribute(xElement, attributeName);
            if (string.IsNullOrEmpty(attributeStr))
            {
                return 0;
            }

            ushort retUshort = 0;
            if (ushort.TryParse(attributeStr, out retUshort))
            {
                return retUshort;
            }

            return 0;
        }

        /// <summary>
        /// When decimal parsing fails, the result comes from VPStringHelper.AnyStringToInt cast to
        /// uint instead of 0.
        /// </summary>
        internal static uint GetAttributeAsUint32(XElement xElement, string attributeName)
        {
            string attributeStr = GetAttribute(xElement, attributeName);
            if (string.IsNullOrEmpty(attributeStr))
            {
                return 0;
            }

            uint retUint = 0;
            if (uint.TryParse(attributeStr, out retUint))
            {
                return retUint;
            }
            return (uint)VPStringHelper.AnyStringToInt(attributeStr);
        }

        /// <summary>
        /// An attribute that is present but empty counts as absent.
        /// </summary>
        internal static bool HasAttribute(XElement element, string attributeName)
        {
            return !string.IsNullOrEmpty(GetAttribute(element, attributeName));
        }
    }
}
