/*
 * Represents one EMI property: Value, Min and Max are kept as strings, alongside flags and a data
 * type that decides how those strings are read. The typed getters parse the chosen string on
 * demand and fall back to false or 0 instead of failing, and Get picks the getter from DataType.
 * SerializeToXml and DeserializeFromXml write and read a Property element whose Value child
 * carries the data type name, converted by the EcEmiManagerHelper extension methods.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using EcEniEngine;
using EcResources.Logger;

namespace EcCore
{
    /// <summary>
    /// This class represents a single property in an EMI file.
    /// </summary>
    public class EcEmiProperty
    {
        /// <summary>
        /// All strings start empty, so the serializer's emptiness checks skip them and the getters
        /// parse empty text. The flags start false and DataType starts at EString.
        /// </summary>
        public EcEmiProperty()
        {
            Min = "";
            Max = "";
            Value = "";
            Name = "";
            Description = "";
        }

        public string Description { get; set; }

        /// <summary>
        /// Identifying name.
        /// </summary>
        public string Name { get; set; }

        public bool Visible { get; set; }
        public bool Fixed { get; set; }
        /// <summary>
        /// When Default is true, no Value element is written, so a later load keeps whatever Value
        /// the receiving object already holds.
        /// </summary>
        public bool Default { get; set; }

        public string Min { get; set; }

        public string Max { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// EString is the first member, so any property whose DataType is never set is an EString.
        /// </summary>
        public enum EDataType
        {
            EString,
            EBoolean,
            EUint32,
            // Kinds of entry that the EMI group dialog offers.
            ECategory,
            EFamily,
            EProperty
        }

        public EDataType DataType { get; set; }

        internal EcEmiProperty Clone()
        {
            // A shallow copy is enough, because every field is a string, bool or enum value.
            return (EcEmiProperty)MemberwiseClone();
        }

        #region PropertyHandling
        /// <summary>
        /// An EObject value outside the three cases gives an empty string.
        /// </summary>
        private string GetAsString(EObject obj)
        {
            string data = "";
            switch (obj)
            {
                case EObject.EValue:
                    data = Value;
                    break;
                case EObject.EMin:
                    data = Min;
                    break;
                case EObject.EMax:
                    data = Max;
                    break;
                default:
                    break;
            }
            return data;
        }

        public enum EObject
        {
            EMin,
            EMax,
            EValue
        }

        public Boolean GetAsBoolean(EObject obj = EObject.EValue)
        {
            Boolean ret;
            // Boolean.TryParse accepts "True" or "false" in any letter case; other text, such as
            // "1", yields false.
            if(Boolean.TryParse(GetAsString(obj), out ret))
            {
                return ret;
            }
            return false;
        }

        public UInt32 GetAsUint32(EObject obj = EObject.EValue)
        {
            // Boolean properties map to 1 or 0, so "True" gives 1. Other types parse as an
            // unsigned 32-bit number, and text such as "-1", "abc" or "4294967296" gives 0.
            if (DataType == EDataType.EBoolean)
            {
                if(!GetAsBoolean(obj))
                {
                    return 0;
                }
                return 1;
            }
            UInt32 ret;
            if (UInt32.TryParse(GetAsString(obj), out ret))
            {
                return ret;
            }
            return 0;
        }

        public object Get(EObject obj)
        {
            // Boxes the value according to DataType. ECategory, EFamily and EProperty fall through
            // to the raw string, like EString.
            switch (DataType)
            {
                case EDataType.EBoolean:
                    return GetAsBoolean(obj);
                case EDataType.EUint32:
                    return GetAsUint32(obj);
                default:
                    return GetAsString(obj);
            }
        }
        #endregion


        #region Xml Save/Load

        internal void SerializeToXml(XmlWriter writer, string propertyName)
        {
            //Check parameters
            if (InternalError.AssertArgument(writer != null,
                "writer is null")) return;

            writer.WriteStartElement("Property");
            writer.WriteAttributeString("Name", propertyName);
            EcXmlUtility.WriteOptionalBoolAttr(writer, "Visible", Visible);
            EcXmlUtility.WriteOptionalBoolAttr(writer, "Fixed", Fixed);
            EcXmlUtility.WriteOptionalBoolAttr(writer, "Default", Default);
            if (!string.IsNullOrEmpty(Description))
            {
                writer.WriteElementString("Description", Description);
            }
            if (!string.IsNullOrEmpty(Min))
            {
                writer.WriteElementString("Min", Min);
            }
            if (!string.IsNullOrEmpty(Max))
            {
                writer.WriteElementString("Max", Max);
            }
            // The Value element is written only for a non-default, non-empty value, and DataType
            // travels only as its attribute. A property with an empty Value therefore writes no
            // DataType and keeps the receiver's type when read.
            if (!Default && !String.IsNullOrEmpty(Value))
            {
                writer.WriteStartElement("Value");
                writer.WriteAttributeString("DataType", DataType.GetName());
                writer.WriteValue(Value);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

        }

        internal void DeserializeFromXml(XPathNavigator propertyNode, string propertyName)
        {
            //Check parameters
            if (InternalError.AssertArgument(propertyNode != null,
                "propertyNode is null")) return;

            // The flags are replaced on every load, even when their attributes are missing.
            // Description, Min and Max change only when their elements exist.
            Name = propertyName;
            string attrString = propertyNode.GetAttribute("Visible", "");
            Visible = EcXmlUtility.ParseBoolean(attrString);

            attrString = propertyNode.GetAttribute("Fixed", "");
            Fixed = EcXmlUtility.ParseBoolean(attrString);

            attrString = propertyNode.GetAttribute("Default", "");
            Default = EcXmlUtility.ParseBoolean(attrString);

            XPathNavigator node = propertyNode.SelectSingleNode("Description");
            if(node != null)
            {
                Description = node.Value;
            }
            node = propertyNode.SelectSingleNode("Min");
            if (node != null)
            {
                Min = node.Value;
            }
            node = propertyNode.SelectSingleNode("Max");
            if (node != null)
            {
                Max = node.Value;
            }
            node = propertyNode.SelectSingleNode("Value");
            if(node != null)
            {
                attrString = node.GetAttribute("DataType", "");
                // Without a DataType attribute the current type is kept. With one, Parse maps the
                // name, and unknown names become EString.
                if (!string.IsNullOrEmpty(attrString))
                {
                    DataType = DataType.Parse(attrString);
                }
                Value = node.Value;
            }
            return;
        }
        #endregion
    }

    public static class EcEmiManagerHelper
    {
        /// <summary>
        /// These are the names written into the DataType attribute. EString and any unlisted value
        /// map to "String".
        /// </summary>
        public static string GetName(this EcEmiProperty.EDataType input)
        {
            switch (input)
            {
                case EcEmiProperty.EDataType.EBoolean:
                    return "Boolean";
                case EcEmiProperty.EDataType.EUint32:
                    return "Uint32";
                case EcEmiProperty.EDataType.ECategory:
                    return "Category";
                case EcEmiProperty.EDataType.EFamily:
                    return "Family";
                case EcEmiProperty.EDataType.EProperty:
                    return "Property";
                default:
                    return "String";
            }
        }

        /// <summary>
        /// Inverse of GetName. The receiver only allows the call form DataType.Parse(text) and does
        /// not affect the result. Matching is case-sensitive, so "boolean" becomes EString.
        /// </summary>
        public static EcEmiProperty.EDataType Parse(this EcEmiProperty.EDataType input, string value)
        {
            switch (value)
            {
                case "Boolean":
                    return EcEmiProperty.EDataType.EBoolean;
                case "Uint32":
                    return EcEmiProperty.EDataType.EUint32;
                case "Category":
                    return EcEmiProperty.EDataType.ECategory;
                case "Family":
                    return EcEmiProperty.EDataType.EFamily;
                case "Property":
                    return EcEmiProperty.EDataType.EProperty;
                default:
                    return EcEmiProperty.EDataType.EString;
            }
        }
    }

}
