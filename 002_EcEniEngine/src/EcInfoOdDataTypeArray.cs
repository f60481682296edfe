using System.Xml;
using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// An array data type: base type and up to three dimensions (ArrayInfo).
    /// </summary>
    public class EcInfoOdDataTypeArray : EcInfoOdDataType
    {
        public EcInfoOdDataTypeArray(EcInfoOd od) : base(od)
        {
            // At most three dimensions. Unused slots stay null.
            Dim = new EcInfoOdDataTypeArrayInfo[3];
        }

        public string BaseTypeName { get; set; }

        public EcInfoOdDataTypeArrayInfo[] Dim { get; private set; }

        internal static EcInfoOdDataTypeArray Read(EcInfoOd od, XPathNavigator node)
        {
            var type = new EcInfoOdDataTypeArray(od) { BaseTypeName = EcXmlUtility.GetText(node, "BaseType") };
            var it = node.Select("ArrayInfo");
            var i = 0;
            // ArrayInfo elements beyond the third are ignored. With two of them, Dim[0] and Dim[1]
            // are set and Dim[2] stays null. A missing LBound or Elements reads as 0.
            while (it.MoveNext() && i < type.Dim.Length)
            {
                type.Dim[i++] = new EcInfoOdDataTypeArrayInfo
                {
                    LBound = EcXmlUtility.GetUint(it.Current, "LBound") ?? 0,
                    Elements = EcXmlUtility.GetUint(it.Current, "Elements") ?? 0
                };
            }
            return type;
        }

        protected override void WriteContent(XmlWriter writer)
        {
            // BaseType is written ahead of the base type's own content.
            EcXmlUtility.WriteElement(writer, "BaseType", BaseTypeName);
            base.WriteContent(writer);
            foreach (var dim in Dim)
            {
                // Null slots are skipped, so only the dimensions that were read are written back.
                if (dim == null)
                    continue;
                writer.WriteStartElement("ArrayInfo");
                EcXmlUtility.WriteElement(writer, "LBound", dim.LBound);
                EcXmlUtility.WriteElement(writer, "Elements", dim.Elements);
                writer.WriteEndElement();
            }
        }
    }
}
