/*
 * Turns a tree of item data objects into XML and writes XML, strings or byte streams to disk. The
 * structure entry points build one element per item holding its object data, attributes,
 * definitions and configurations, then walk the sub objects depth-first and nest each child's
 * element under its parent's. While serializing, the class stores the result in XmlData and
 * derives a cleaned FileName from the item's class, type and order number. The WriteToFile
 * overloads then persist XmlData, a given element, a string or a stream, each calling
 * CheckDirectory first. Export progress and rejected items are reported as VPImExportOutput
 * messages through the dynamic event manager, and Dispose empties XmlData.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPManagement.OutputManagement;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPData.Values;
using Pelnolia.VPSystem.VPTypes.Constants.Keys;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;


namespace Pelnolia.VPSystem.VPManagement.Datamanagement.Serialize
{
    /// <summary>
    /// Serialisiert das übergebene Obj. in eine xml-Datei.
    /// </summary>
    public class VPDataObjectXmlSerializer : IVPGlobalEventCacheOwner, IDisposable
    {
        /// <summary>
        /// Backing field for FileName; it is only written through that property's setter, so it
        /// always holds the cleaned value.
        /// </summary>
        private string _fileName;

        /// <summary>
        /// Holds the most recent serialization result. The Serialize methods set it, the
        /// WriteToFile overloads and Compare read it, and Dispose clears it.
        /// </summary>
        public XElement XmlData { get; set; }

        /// <summary>
        /// Target path given to the constructor. Most writes treat it as a file path, but the
        /// parameterless WriteToFile and Compare treat it as a folder.
        /// </summary>
        public string FileFullName { get; set; }

        private string FileName
        {
            get => this._fileName;
            // The setter cleans the name so it can be appended to a folder path: null or empty
            // input falls back to a default, then path separators and other special characters are
            // stripped.
            set
            {
                this._fileName = value;

                if (string.IsNullOrEmpty(this._fileName))
                {
                    // Null or empty input falls back to "unknown.xml" before the stripping below
                    // runs.
                    this._fileName = "unknown.xml";
                }

                // Each listed character is removed, not replaced. For example,
                // "Valve/Main:2+.serialize.xml" becomes "ValveMain2.serialize.xml".
                this._fileName = this._fileName.Replace("\\", "");
                this._fileName = this._fileName.Replace("/", "");
                this._fileName = this._fileName.Replace("?", "");
                this._fileName = this._fileName.Replace(":", "");
                this._fileName = this._fileName.Replace(",", "");
                this._fileName = this._fileName.Replace("+", "");
                this._fileName = this._fileName.Replace("*", "");
            }
        }

        /// <summary>
        /// Only stores the path. FileName stays unset until one of the Serialize methods derives it
        /// from an item.
        /// </summary>
        public VPDataObjectXmlSerializer(string filePath)
        {
            this.FileFullName = filePath;
        }

        /// <summary>
        /// Creates the parent folder of FileFullName if it is missing. It returns true whenever it
        /// returns at all, so callers stop early only through their own other checks or through an
        /// exception from Directory.CreateDirectory.
        /// </summary>
        private bool CheckDirectory()
        {
            string directoryName = Path.GetDirectoryName(this.FileFullName);

            // Path.GetDirectoryName yields null for a root path, so no folder is created in that
            // case.
            if (directoryName != null && !Directory.Exists(directoryName))
                Directory.CreateDirectory(directoryName);

            return true;
        }

        /// <summary>
        /// Writes XmlData into a folder. FileFullName itself is created as a directory, and the
        /// element is saved inside it under the cleaned FileName.
        /// </summary>
        public void WriteToFile()
        {
            if (this.CheckDirectory())
            {
                // Directory.CreateDirectory does nothing when the folder already exists, so
                // repeated calls are harmless.
                Directory.CreateDirectory(this.FileFullName);
                this.XmlData.Save(this.FileFullName + $"\\{this.FileName}");
            }
        }

        /// <summary>
        /// Writes the XML to a File.
        /// </summary>
        /// <param name="bCompress">Is compression enabled.</param>
        public void WriteToFile(XElement source, bool bCompress)
        {
            if (!this.CheckDirectory()) return;

            // The non short-circuit & evaluates both operands. Without compression the source is
            // written plainly; without a source, XmlData is written instead.
            if (source != null & bCompress)
            {
                // The compressed branch goes through the serializer extension's generic Save, with
                // FileFullName as the target path.
                VPDataObjectXmlSerializerExtension.Save<XElement>(source, this.FileFullName);
            }
            else
            {
                (source ?? this.XmlData).Save(this.FileFullName);
            }
        }

        /// <summary>
        /// Writes the string to a File.
        /// </summary>
        public bool WriteToFile(string source)
        {
            if (!this.CheckDirectory()) return false;

            // File.Create overwrites an existing file, so the previous contents are replaced, not
            // appended.
            using (FileStream fs = File.Create(this.FileFullName))
            {
                // The text is encoded with the UI encoding. A null string makes Encoding.GetBytes
                // throw ArgumentNullException after the folder check has already run.
                byte[] b = VPTypes.Constants.VPEncodings.UiEncoding.GetBytes(source);
                fs.Write(b, 0, b.Length);
            }

            return true;
        }

        /// <summary>
        /// Writes the MemoryStream to a File.
        /// </summary>
        public bool WriteToFile(MemoryStream source)
        {
            // A null stream returns false before any folder or file is touched.
            if (source == null || !this.CheckDirectory()) return false;

            using (FileStream fs = File.Create(this.FileFullName))
            {
                // MemoryStream.ToArray copies the whole buffer whatever the stream's Position is,
                // so a stream left at its end still writes all its bytes.
                byte[] b = source.ToArray();
                fs.Write(b, 0, b.Length);
            }

            return true;
        }

        /// <summary>
        /// Serializiert das gegebene Objekt in XML.
        /// </summary>
        public XDocument SerializeDataObjectStructureToXml(IVPItemDataObject item)
        {
            // The default predicate accepts every configuration name, so all configurations are
            // exported.
            return SerializeDataObjectStructureToXmlImpl(item, (configName) => true);
        }
        /// <summary>
        /// The predicate filters only configuration entries by name. Definitions, attributes and
        /// sub objects are exported regardless.
        /// </summary>
        public XDocument SerializeDataObjectStructureToXml(IVPItemDataObject item, Func<string, bool> configNamePredicate)
        {
            return SerializeDataObjectStructureToXmlImpl(item, configNamePredicate);
        }

        /// <summary>
        /// Builds the whole tree and returns it as a document, storing a separate element copy of
        /// it in XmlData. A null item yields an empty document and leaves XmlData and FileName
        /// unchanged.
        /// </summary>
        private XDocument SerializeDataObjectStructureToXmlImpl(IVPItemDataObject item, Func<string, bool> configNamePredicate)
        {
            XDocument xDoc = new XDocument();

            if (item == null)
            {
                return xDoc;
            }

            // For example, class "Device", type "Pump" and an orderNo definition value of 17 give
            // "Device.Pump.17.serialize.xml" before the setter strips special characters.
            this.FileName = $"{item.ItemClass.Value}.{item.ItemType.Value}.{item.Definitions.GetValue("orderNo", "value")}.serialize.xml";

            // The root can come back null when the item is rejected as invalid or its parent is
            // not alive. In that case no sub objects are visited.
            XElement xParent = this.InternalSerializeDataObjectToXml(item, configNamePredicate);

            if (xParent != null)
            {
                xDoc.Add(xParent);

                // Direct children are attached to the root element. Deeper levels are handled by
                // the recursion in SerializeSubItemsToXml.
                foreach (IVPItemDataObject subitem in item.SubObjects)
                {
                    this.SerializeSubItemsToXml(subitem, xParent, configNamePredicate);
                }
            }

            // Loading through a reader builds new nodes, so XmlData is a copy. Changes to XmlData
            // do not affect the returned document.
            XmlReader reader = xDoc.CreateReader();
            this.XmlData = XElement.Load(reader, LoadOptions.None);

            return xDoc;
        }

        /// <summary>
        /// Serializiert das gegebene Objekt in XML.
        /// </summary>
        public XElement SerializeDataObjectToXml(IVPItemDataObject item)
        {
            // For a null item, XmlData is returned unchanged, which may be the result of an
            // earlier call or null.
            if (item != null)
            {
                // If the item is rejected, XmlData becomes null while FileName is still derived on
                // the next line.
                this.XmlData = this.InternalSerializeDataObjectToXml(item, (configName) => true);
                this.FileName = $"{item.ItemClass.Value}.{item.ItemType.Value}.{item.Definitions.GetValue("orderNo", "value")}.serialize.xml";
            }

            return this.XmlData;
        }

        /// <summary>
        /// Produces one element named after the item class. It contains an object data element with
        /// the item's identity attributes, an optional attributes block, the definitions and the
        /// filtered configurations.
        /// </summary>
        private XElement InternalSerializeDataObjectToXml(IVPItemDataObject item, Func<string, bool> configNamePredicate)
        {
            // Items whose parent is no longer alive produce null, which drops them and, in the
            // recursion, their whole subtree.
            if (item.Status == EVPItemStatus.ParentItemIsNotAlive)
            {
                return null;
            }

            if (item != null)
            {
                // An item is rejected only when it lacks an id or a name and also has no
                // definitions and no configurations. The non short-circuit | evaluates both
                // identity checks.
                if ((item.DataGuid == Guid.Empty | string.IsNullOrEmpty(item.Name)) && item.Definitions.Data.Count == 0 &&
                    item.Configurations.Data.Count == 0)
                {
                    // The warning carries the localized text plus a detail block with id, type,
                    // category and group. The numeric arguments are text ids passed to GetText,
                    // each with its fallback text.
                    NotifyMessage(new VPImExportOutput(string.Format(VPSystemLanguageManager.Instance.GetText(5000005, "@Projektelement {0} ist ungültig und wurde nicht exportiert!"), item.Name), string.Format("{4}: {0}\n{5}: {1}\n{6}: {2}\n{7}: {3}", item.DataGuid.ToString(), item.ItemType.Value, item.ItemCategory.Value, item.ItemGroup.Value, Language.VPSystemLanguageManager.Instance.GetText(5000006, "@Id"), Language.VPSystemLanguageManager.Instance.GetText(5000007, "@Type"), Language.VPSystemLanguageManager.Instance.GetText(5000008, "@Category"), Language.VPSystemLanguageManager.Instance.GetText(5000009, "@Group")), VPImExportOutput.EVPImExportOutputFlag.Warning));
                    return null;
                }

                // The "NULL" and "N'" markers are removed from the stored text. The Substring
                // below then drops the last character, so "N'Pump label'" becomes "Pump label'"
                // and then "Pump label". A bare "NULL" ends up empty and stays empty.
                string resTag = item.Data.GetValue(VPDataObjectKeys.ResourcenTag, string.Empty, (CultureInfo)null).Replace("NULL", "").Replace("N'", "");
                string resText = item.Data.GetValue(VPDataObjectKeys.ResourcenDefaultText, string.Empty, (CultureInfo)null).Replace("NULL", "").Replace("N'", "");

                XElement xmlContent = new XElement(item.ItemClass.Value);
                // Description_ID gets a fresh GUID on every call, so two exports of the same item
                // differ in that attribute. Description_Tag_ID is always 0.
                XElement data = new XElement(VPDataObjectKeys.ObjectData,
                    new XAttribute(VPDataObjectKeys.Attribute_ID, item.DataGuid.ToString().ToUpper()),
                    new XAttribute(VPDataObjectKeys.Attribute_Link, item.DataLink),
                    new XAttribute(VPDataObjectKeys.Attribute_Name, item.Name),
                    new XAttribute(VPDataObjectKeys.Attribute_Sort, item.ItemSort.Value),
                    new XAttribute(VPDataObjectKeys.Attribute_Class, item.ItemClass.Value),
                    new XAttribute(VPDataObjectKeys.Attribute_Type, item.ItemType.Value),
                    new XAttribute(VPDataObjectKeys.Attribute_Category, item.ItemCategory.Value),
                    new XAttribute(VPDataObjectKeys.Attribute_Group, item.ItemGroup.Value),
                    new XAttribute(VPDataObjectKeys.Attribute_BaseType, item.ItemBaseType.Value),
                    new XAttribute(VPDataObjectKeys.Attribute_Description_ID, Guid.NewGuid().ToString().ToUpper()),
                    new XAttribute(VPDataObjectKeys.Attribute_Description_Tag, resTag.Length > 0 ? resTag.Substring(0, resTag.Length - 1) : resTag),
                    new XAttribute(VPDataObjectKeys.Attribute_Description_Tag_ID, 0),
                    new XAttribute(VPDataObjectKeys.Attribute_Description_Text, resText.Length > 0 ? resText.Substring(0, resText.Length - 1) : resText)
                );

                // Reports each exported item with the configuration name if one is set, otherwise
                // the item name, and attaches the object data XML as detail.
                this.NotifyMessage(new VPImExportOutput(string.Format(Language.VPSystemLanguageManager.Instance.GetText(5000010, "@Exportiere Projektelement: {0}"), string.IsNullOrEmpty(item.Configurations.Name) ? item.Name : item.Configurations.Name), data.ToString(), VPImExportOutput.EVPImExportOutputFlag.None));

                // The attributes block is added only when the item's attribute map exists and is
                // non-empty.
                if (item.Data.Attributs.Data != null && item.Data.Attributs.Data.Count > 0)
                {
                    XElement dataAttributes = new XElement(VPDataObjectKeys.Attributes);
                    foreach (KeyValuePair<string, VPItemDataContent> attribute in item.Data.Attributs.Data)
                    {
                        // Attribute rows always carry the empty GUID as id. Their V_Value is taken
                        // from the stored Attribute_Value entry.
                        XElement attributesDataAttributs = new XElement(VPDataObjectKeys.Attribute,
                            new XAttribute(VPDataObjectKeys.Attribute_ID, Guid.Empty.ToString().ToUpper()),
                            new XAttribute(VPDataObjectKeys.Attribute_Link, attribute.Value.GetValue(VPDataObjectKeys.Attribute_Link)),
                            new XAttribute(VPDataObjectKeys.Attribute_Name, attribute.Key),
                            new XAttribute(VPDataObjectKeys.Attribute_ValueType, attribute.Value.GetValue("valuetype")),
                            new XAttribute(VPDataObjectKeys.Attribute_V_Value, attribute.Value.GetValue(VPDataObjectKeys.Attribute_Value)),
                            new XAttribute(VPDataObjectKeys.Attribute_X_Value, attribute.Value.GetValue(VPDataObjectKeys.Attribute_X_Value)),
                            new XAttribute(VPDataObjectKeys.Attribute_Description_ID, Guid.NewGuid().ToString().ToUpper()),
                            new XAttribute(VPDataObjectKeys.Attribute_Description_Tag, attribute.Value.GetValue(VPDataObjectKeys.ResourcenTag)),
                            new XAttribute(VPDataObjectKeys.Attribute_Description_Tag_ID, 0),
                            new XAttribute(VPDataObjectKeys.Attribute_Description_Text, attribute.Value.GetValue(VPDataObjectKeys.ResourcenDefaultText))
                        );
                        dataAttributes.Add(attributesDataAttributs);
                    }

                    data.Add(dataAttributes);
                }

                // Definitions are appended before configurations, so the object data element is
                // ordered as attributes, definitions, configurations.
                XElement definitions = GetDefinitions(item);
                XElement configuration = GetConfiguration(item, configNamePredicate);
                data.Add(definitions);
                data.Add(configuration);
                // Sub-object elements are added later to xmlContent, next to this object data
                // element, not inside it.
                xmlContent.Add(data);

                return xmlContent;
            }

            return null;
        }

        /// <summary>
        /// Depth-first recursion. Each accepted item is appended to its parent's element and then
        /// becomes the parent for its own sub objects. A rejected item returns before its children
        /// are visited.
        /// </summary>
        private void SerializeSubItemsToXml(IVPItemDataObject item, XContainer xParent, Func<string, bool> configNamePredicate)
        {
            XElement xmlSub = this.InternalSerializeDataObjectToXml(item, configNamePredicate);

            if (xmlSub == null)
            {
                return;
            }

            xParent.Add(xmlSub);

            foreach (IVPItemDataObject subitem in item.SubObjects)
            {
                this.SerializeSubItemsToXml(subitem, xmlSub, configNamePredicate);
            }
        }

        /// <summary>
        /// Only configurations whose key passes the predicate are exported. Each becomes a
        /// Configuration element, with optional attributes and optional sub-data items nested
        /// inside it.
        /// </summary>
        private static XElement GetConfiguration(IVPItemDataObject item, Func<string, bool> configNamePredicate)
        {
            XElement xmlConfig = new XElement(VPDataObjectKeys.Configurations);
            foreach (KeyValuePair<string, VPItemDataContent> actualConfiguration in item.Configurations.Data.Where(config => configNamePredicate.Invoke(config.Key)))
            {
                // Value is read with the invariant culture so numbers do not depend on the
                // machine's locale. V_Value holds the binary form produced by ExtractValue.
                XElement configurationData = new XElement(VPDataObjectKeys.Configuration,
                    new XAttribute(VPDataObjectKeys.Attribute_ID, item.Configurations.GetGuidValue(actualConfiguration.Key, VPDataObjectKeys.Attribute_ID)),
                    new XAttribute(VPDataObjectKeys.Attribute_Link, item.Configurations.GetValue(actualConfiguration.Key, VPDataObjectKeys.Attribute_Link)),
                    new XAttribute(VPDataObjectKeys.Attribute_Name, actualConfiguration.Key),
                    new XAttribute(VPDataObjectKeys.Attribute_ValueType, item.Configurations.GetValue(actualConfiguration.Key, "valuetype")),
                    new XAttribute(VPDataObjectKeys.Attribute_Value, item.Configurations.GetValue(actualConfiguration.Key, VPDataObjectKeys.Attribute_Value, CultureInfo.InvariantCulture)),
                    new XAttribute(VPDataObjectKeys.Attribute_V_Value, ExtractValue(item.Configurations.GetValue(actualConfiguration.Key))),
                    new XAttribute(VPDataObjectKeys.Attribute_X_Value, item.Configurations.GetValue(actualConfiguration.Key, VPDataObjectKeys.Attribute_X_Value)),
                    new XAttribute(VPDataObjectKeys.Attribute_Description_ID, Guid.NewGuid().ToString().ToUpper()),
                    new XAttribute(VPDataObjectKeys.Attribute_Description_Tag, item.Configurations.GetValue(actualConfiguration.Key, VPDataObjectKeys.ResourcenTag)),
                    new XAttribute(VPDataObjectKeys.Attribute_Description_Tag_ID, 0),
                    new XAttribute(VPDataObjectKeys.Attribute_Description_Text, item.Configurations.GetValue(actualConfiguration.Key, VPDataObjectKeys.ResourcenDefaultText))
                );
                xmlConfig.Add(configurationData);

                // Nested attributes are attached to the configuration element itself, and only
                // when the map exists and is non-empty.
                if (actualConfiguration.Value.Attributs.Data != null && actualConfiguration.Value.Attributs.Data.Count > 0)
                {
                    XElement attributs = new XElement(VPDataObjectKeys.Attributes);
                    foreach (KeyValuePair<string, VPItemDataContent> attribute in actualConfiguration.Value.Attributs.Data)
                    {
                        XElement attributesDataAttributs = new XElement(VPDataObjectKeys.Attribute,
                            new XAttribute(VPDataObjectKeys.Attribute_ID, Guid.Empty.ToString().ToUpper()),
                            new XAttribute(VPDataObjectKeys.Attribute_Link, attribute.Value.GetValue(VPDataObjectKeys.Attribute_Link)),
                            new XAttribute(VPDataObjectKeys.Attribute_Name, attribute.Key),
                            new XAttribute(VPDataObjectKeys.Attribute_ValueType, attribute.Value.GetValue("valuetype")),
                            new XAttribute(VPDataObjectKeys.Attribute_V_Value, attribute.Value.GetValue(VPDataObjectKeys.Attribute_Value)),
                            new XAttribute(VPDataObjectKeys.Attribute_X_Value, attribute.Value.GetValue(VPDataObjectKeys.Attribute_X_Value)),
                            new XAttribute(VPDataObjectKeys.Attribute_Description_ID, Guid.NewGuid().ToString().ToUpper()),
                            new XAttribute(VPDataObjectKeys.Attribute_Description_Tag, attribute.Value.GetValue(VPDataObjectKeys.ResourcenTag)),
                            new XAttribute(VPDataObjectKeys.Attribute_Description_Tag_ID, 0),
                            new XAttribute(VPDataObjectKeys.Attribute_Description_Text, attribute.Value.GetValue(VPDataObjectKeys.ResourcenDefaultText))
                        );
                        attributs.Add(attributesDataAttributs);
                    }

                    configurationData.Add(attributs);
                }

                // Sub-data entries are written as "items" and "item" elements. They use a literal
                // "link" attribute name and additionally carry the entry's type.
                if (actualConfiguration.Value.SubData != null && actualConfiguration.Value.SubData.Count > 0)
                {
                    XElement subData = new XElement("items");
                    foreach (KeyValuePair<string, VPItemDataContent> subItem in actualConfiguration.Value.SubData)
                    {
                        XElement subItemData = new XElement("item",
                            new XAttribute(VPDataObjectKeys.Attribute_ID, Guid.Empty.ToString().ToUpper()),
                            new XAttribute("link", subItem.Value.GetValue(VPDataObjectKeys.Attribute_Link)),
                            new XAttribute(VPDataObjectKeys.Attribute_Type, subItem.Value.GetValue(VPDataObjectKeys.Attribute_Type)),
                            new XAttribute(VPDataObjectKeys.Attribute_Name, subItem.Key),
                            new XAttribute(VPDataObjectKeys.Attribute_ValueType, subItem.Value.GetValue("valuetype")),
                            new XAttribute(VPDataObjectKeys.Attribute_V_Value, subItem.Value.GetValue(VPDataObjectKeys.Attribute_Value)),
                            new XAttribute(VPDataObjectKeys.Attribute_X_Value, subItem.Value.GetValue(VPDataObjectKeys.Attribute_X_Value)),
                            new XAttribute(VPDataObjectKeys.Attribute_Description_ID, Guid.NewGuid().ToString().ToUpper()),
                            new XAttribute(VPDataObjectKeys.Attribute_Description_Tag, subItem.Value.GetValue(VPDataObjectKeys.ResourcenTag)),
                            new XAttribute(VPDataObjectKeys.Attribute_Description_Tag_ID, 0),
                            new XAttribute(VPDataObjectKeys.Attribute_Description_Text, subItem.Value.GetValue(VPDataObjectKeys.ResourcenDefaultText))
                        );
                        subData.Add(subItemData);
                    }

                    configurationData.Add(subData);
                }
            }

            return xmlConfig;
        }

        /// <summary>
        /// Builds the Definitions element with one Definition per entry, using the same attribute
        /// layout as configurations but without filtering.
        /// </summary>
        private static XElement GetDefinitions(IVPItemDataObject item)
        {
            XElement xmlDefinion = new XElement(VPDataObjectKeys.Definitions);
            foreach (KeyValuePair<string, VPItemDataContent> actualDefinition in item.Definitions.Data)
            {
                XElement definitionData = new XElement(VPDataObjectKeys.Definition,
                    new XAttribute(VPDataObjectKeys.Attribute_ID, item.Definitions.GetGuidValue(actualDefinition.Key, VPDataObjectKeys.Attribute_ID)),
                    new XAttribute(VPDataObjectKeys.Attribute_Link, item.Definitions.GetValue(actualDefinition.Key, VPDataObjectKeys.Attribute_Link)),
                    new XAttribute(VPDataObjectKeys.Attribute_Name, actualDefinition.Key),
                    new XAttribute(VPDataObjectKeys.Attribute_ValueType, item.Definitions.GetValue(actualDefinition.Key, "valuetype")),
                    new XAttribute(VPDataObjectKeys.Attribute_Value, item.Definitions.GetValue(actualDefinition.Key, VPDataObjectKeys.Attribute_Value, CultureInfo.InvariantCulture)),
                    new XAttribute(VPDataObjectKeys.Attribute_V_Value, ExtractValue(item.Definitions.GetValue(actualDefinition.Key))),
                    new XAttribute(VPDataObjectKeys.Attribute_X_Value, item.Definitions.GetValue(actualDefinition.Key, VPDataObjectKeys.Attribute_X_Value)),
                    new XAttribute(VPDataObjectKeys.Attribute_Description_ID, Guid.NewGuid().ToString().ToUpper()),
                    new XAttribute(VPDataObjectKeys.Attribute_Description_Tag, item.Definitions.GetValue(actualDefinition.Key, VPDataObjectKeys.ResourcenTag)),
                    new XAttribute(VPDataObjectKeys.Attribute_Description_Tag_ID, 0),
                    new XAttribute(VPDataObjectKeys.Attribute_Description_Text, item.Definitions.GetValue(actualDefinition.Key, VPDataObjectKeys.ResourcenDefaultText))
                    );
                xmlDefinion.Add(definitionData);

                // An attributes block is added only for definitions whose attribute map exists and
                // is non-empty.
                if (actualDefinition.Value.Attributs.Data != null && actualDefinition.Value.Attributs.Data.Count > 0)
                {
                    XElement attributs = new XElement(VPDataObjectKeys.Attributes);
                    foreach (KeyValuePair<string, VPItemDataContent> attribute in actualDefinition.Value.Attributs.Data)
                    {
                        XElement attributesDataAttributs = new XElement(VPDataObjectKeys.Attribute,
                            new XAttribute(VPDataObjectKeys.Attribute_ID, Guid.Empty.ToString().ToUpper()),
                            new XAttribute(VPDataObjectKeys.Attribute_Link, attribute.Value.GetValue(VPDataObjectKeys.Attribute_Link)),
                            new XAttribute(VPDataObjectKeys.Attribute_Name, attribute.Key),
                            new XAttribute(VPDataObjectKeys.Attribute_ValueType, attribute.Value.GetValue("valuetype")),
                            new XAttribute(VPDataObjectKeys.Attribute_V_Value, attribute.Value.GetValue(VPDataObjectKeys.Attribute_Value)),
                            new XAttribute(VPDataObjectKeys.Attribute_X_Value, attribute.Value.GetValue(VPDataObjectKeys.Attribute_X_Value)),
                            new XAttribute(VPDataObjectKeys.Attribute_Description_ID, Guid.NewGuid().ToString().ToUpper()),
                            new XAttribute(VPDataObjectKeys.Attribute_Description_Tag, attribute.Value.GetValue(VPDataObjectKeys.ResourcenTag)),
                            new XAttribute(VPDataObjectKeys.Attribute_Description_Tag_ID, 0),
                            new XAttribute(VPDataObjectKeys.Attribute_Description_Text, attribute.Value.GetValue(VPDataObjectKeys.ResourcenDefaultText))
                        );
                        attributs.Add(attributesDataAttributs);
                    }

                    xmlDefinion.Add(attributs);
                }
            }

            return xmlDefinion;
        }

        /// <summary>
        /// Returns the content's Value instance converted to binary and formatted by
        /// MakeSqlBinaryStream. A missing content, value instance or binary result yields an empty
        /// string.
        /// </summary>
        private static string ExtractValue(VPItemDataContent content)
        {
            if (content != null)
            {
                IVPContentValue val = content.GetValueInstance(VPDataObjectKeys.Value);
                if (val != null)
                {
                    Binary binVal = val.ConvertToBinary();
                    if (binVal != null)
                    {
                        return binVal.ToArray().MakeSqlBinaryStream();
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Compares the text of source with XmlData using the current culture, ignoring case. A
        /// zero comparison result counts as equal.
        /// </summary>
        [Obsolete("Diese Funktion wird zur Zeit nicht unterstützt!")]
        public bool Compare(XElement source, bool writeDiff)
        {
            int comp = StringComparer.Create(CultureInfo.CurrentCulture, true).Compare(source.ToString(), this.XmlData.ToString());
            // Both operands are evaluated because of the non short-circuit &. A file is created
            // only when the texts differ and writeDiff is set.
            if (comp != 0 & writeDiff)
            {
                // FileFullName is used as a folder here, and the output goes into its "Different"
                // subfolder.
                string filepath = this.FileFullName + "\\Different";
                if (!Directory.Exists(filepath))
                {
                    Directory.CreateDirectory(filepath);
                }

                // File.CreateText creates or truncates the file named after FileName in that
                // subfolder.
                StreamWriter sw = File.CreateText(filepath + $"\\{this.FileName}");
                sw.Flush();
                sw.Close();
            }

            return comp == 0;
        }

        #region OUTPUT

        /// <summary>
        /// Null outputs are ignored. Others are raised through the dynamic event manager under a
        /// fixed handler key, with this serializer as sender.
        /// </summary>
        private void NotifyMessage(VPImExportOutput output)
        {
            if (output == null)
            {
                return;
            }

            VPDynamicEventManager.Instance.InvokeHandler(this, "{825466FB-4EC5-4187-9999-811FA947C336}", output);
        }

        #endregion

        #region Interface
        /// <summary>
        /// Interface member that returns a constant true.
        /// </summary>
        public bool IsProjectChildren
        {
            get { return true; }
        }

        #endregion

        /// <summary>
        /// Releases the held tree. RemoveAll detaches all child nodes and attributes, and XmlData
        /// is then set to null, so a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (this.XmlData != null)
            {
                this.XmlData.RemoveAll();
                this.XmlData = null;
            }
        }
    }
}
