using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// An enum data type: base type and its named values.
    /// </summary>
    public class EcInfoOdDataTypeEnum : EcInfoOdDataType
    {
        public EcInfoOdDataTypeEnum(EcInfoOd od) : base(od)
        {
            Constants = new List<EcInfoOdDataTypeEnumConstant>();
        }

        public string BaseTypeName { get; set; }

        public List<EcInfoOdDataTypeEnumConstant> Constants { get; private set; }

        internal static EcInfoOdDataTypeEnum Read(EcInfoOd od, XPathNavigator node)
        {
            var type = new EcInfoOdDataTypeEnum(od) { BaseTypeName = EcXmlUtility.GetText(node, "BaseType") };
            var it = node.Select("EnumInfo");
            // Constants keep document order. A missing Enum value reads as 0.
            while (it.MoveNext())
            {
                type.Constants.Add(new EcInfoOdDataTypeEnumConstant
                {
                    Text = EcXmlUtility.GetText(it.Current, "Text"),
                    Enum = EcXmlUtility.GetInt(it.Current, "Enum") ?? 0
                });
            }
            return type;
        }

        protected override void WriteContent(XmlWriter writer)
        {
            // BaseType precedes the base content, as in the array type.
            EcXmlUtility.WriteElement(writer, "BaseType", BaseTypeName);
            base.WriteContent(writer);
            foreach (var constant in Constants)
            {
                writer.WriteStartElement("EnumInfo");
                // A null Text is written as an empty element.
                writer.WriteElementString("Text", constant.Text ?? "");
                EcXmlUtility.WriteElement(writer, "Enum", constant.Enum);
                writer.WriteEndElement();
            }
        }
    }
}
