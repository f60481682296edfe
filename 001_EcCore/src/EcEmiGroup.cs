/*
 * Holds a named set of EMI properties, keyed by property name, plus Visible and Fixed flags. EcEmi
 * calls SerializeToXml and DeserializeFromXml to write and read a PropertyGroup element, and
 * EcEmiProperty handles each Property child. Loading updates existing properties in place and can
 * add new ones only to the Params group. The indexer logs a warning and returns null for a missing
 * name instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using EcEniEngine;
using EcResources.Logger;

namespace EcCore
{
    /// <summary>
    /// This class represents a group of properties in an EMI file.
    /// </summary>
    public class EcEmiGroup
    {
        /// <summary>
        /// Name of this property group.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Options dialog only shows this group, if set to TRUE
        /// </summary>
        public bool Visible { get; set; }

        public bool Fixed { get; set; }

        public Dictionary<string, EcEmiProperty> Properties { get; private set; }

        /// <summary>
        /// Lookup failures are caught: a warning is logged and null is returned, so callers must
        /// check for null. A null name also ends here, because the dictionary throws on a null key.
        /// </summary>
        public EcEmiProperty this[string propertyName]
        {
            get
            {
                try
                {
                    return Properties[propertyName];
                }
                catch (Exception)
                {
                    LogManager.GlobalLogger.LogWarn(string.Format("EMI Property '{0}' not found", propertyName));
                    return null;
                }
            }
        }
        /// <summary>
        /// Constructs an <c>EcEmiGroup</c>.
        /// </summary>
        public EcEmiGroup()
        {
            Properties = new Dictionary<string, EcEmiProperty>();
        }

        internal EcEmiGroup Clone()
        {
            // MemberwiseClone copies Name, Visible and Fixed but would share the dictionary. A new
            // dictionary is therefore filled with cloned properties, so editing the copy leaves
            // the original's properties untouched.
            EcEmiGroup other = (EcEmiGroup)MemberwiseClone();
            other.Properties = new Dictionary<string, EcEmiProperty>();
            foreach (var property in Properties) 
            {
                other.Properties.Add(property.Key, property.Value.Clone());
            }
            return other;
        }

        public void AddProperty(string propertyName, EcEmiProperty property)
        {
            //Check parameters
            if (InternalError.AssertArgument(property != null && propertyName != null,
                "property or propertyName is null")) return;

            // The key also becomes the property's Name. A duplicate name makes Dictionary.Add
            // throw.
            property.Name = propertyName;
            Properties.Add(property.Name, property);
        }

        #region Xml Save/Load

        internal void SerializeToXml(XmlWriter writer, string groupName)
        {
            //Check parameters
            if (InternalError.AssertArgument(writer != null,
                "writer is null")) return;

            writer.WriteStartElement("PropertyGroup");
            writer.WriteAttributeString("Name", groupName);
            EcXmlUtility.WriteOptionalBoolAttr(writer, "Visible", Visible);
            EcXmlUtility.WriteOptionalBoolAttr(writer, "Fixed", Fixed);
            foreach (var property in Properties)
            {
                property.Value.SerializeToXml(writer, property.Key);
            }
            writer.WriteEndElement();
        }

        internal void DeserializeFromXml(XPathNavigator groupNode)
        {
            //Check parameters
            if (InternalError.AssertArgument(groupNode != null,
                "groupNode is null")) return;

            // Visible and Fixed are replaced by ParseBoolean's result on every load, even when the
            // attribute is absent.
            string attrString = groupNode.GetAttribute("Visible", "");
            Visible = EcXmlUtility.ParseBoolean(attrString);

            attrString = groupNode.GetAttribute("Fixed", "");
            Fixed = EcXmlUtility.ParseBoolean(attrString);

            //Get all properties
            XPathNodeIterator propertyIterator = groupNode.Select("Property");
            while (propertyIterator.MoveNext())
            {
                string propertyName = propertyIterator.Current.GetAttribute("Name", "");
                if (!string.IsNullOrEmpty(propertyName))
                {
                    if (!Properties.ContainsKey(propertyName))
                    {
                        // Unknown property names are skipped in every group except Params. Params
                        // accepts any name and creates a new property, which stays EString unless
                        // its Value element names another type.
                        if (!Name.Equals(EcEmi.ParamsGrpName)) continue;
                        Properties.Add(propertyName, new EcEmiProperty());
                    }
                    //Deserialize property
                    Properties[propertyName].DeserializeFromXml(propertyIterator.Current, propertyName);
                }
            }
        }
        #endregion
    }
}
