/*
 * Holds a named settings profile made of named property groups, each holding string-valued
 * properties, and saves it to or loads it from an "Emi" XML document. The EcEmi constructor first
 * builds the default groups and properties, and loading then overlays file values onto them:
 * unknown groups are ignored, and only the Params group accepts properties it did not already
 * have. Writing goes through SerializeToXml on the profile, each group and each property, and
 * reading mirrors this through DeserializeFromXml with XPathNavigator. BuildHash and Clone both
 * reuse the XML serializer, one to fingerprint the settings and one to copy them. Property values
 * stay strings and are converted on read according to each property's DataType.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using EcEniEngine;
using EcResources.Logger;
using Logger = EcResources.Logger;
using Directory = System.IO.Directory;
using File = System.IO.File;
using Path = System.IO.Path;

namespace EcCore.UpgradeV15
{
    /// <summary>
    /// Groups are looked up by the name constants below, which serve both as dictionary keys and as
    /// the Name attribute of each PropertyGroup element, so renaming one stops files saved under
    /// the old name from loading into that group.
    /// </summary>
    public class EcEmi
    {
        public const string MasterGrpName = "Master";
        public const string LocalSystemGrpName = "LocalSystem";
        public const string RemoteSystemGrpName = "RemoteSystem";
        public const string DcGrpName = "DC";
        public const string FeaturesGrpName = "Features";
        public const string ParamsGrpName = "Params";

        /// <summary>
        /// Optional icon bytes, written as hex only when not null and left out when the hash is
        /// built.
        /// </summary>
        public byte[] ImageData16X14 { get; set; }

        public string Name { get; set; }
        public string FileName { get; set; }
        public string Description { get; set; }
        public bool ReadOnly { get; set; }
        public Int32 LanguageId { get; set; }
        public Int32 SortId { get; set; }
        /// <summary>
        /// Serialized like every other header field, so BuildHash blanks it before hashing to keep
        /// the stored hash from feeding into its own value.
        /// </summary>
        public string Hash { get; set; }
        /// <summary>
        /// Filled only through AddPropertyGroup, which keys each group by the name it also assigns
        /// to the group.
        /// </summary>
        internal Dictionary<string, EcEmiGroup> Groups { get; private set; }

        /// <summary>
        /// Each group getter relies on the constructor having added that group; GetGrp asserts and
        /// returns null if the key is missing.
        /// </summary>
        public EcEmiGroup MasterGrp
        {
            get { return GetGrp(MasterGrpName); }
        }
        public EcEmiGroup LocalSystemGrp
        {
            get { return GetGrp(LocalSystemGrpName); }
        }
        public EcEmiGroup RemoteSystemGrp
        {
            get { return GetGrp(RemoteSystemGrpName); }
        }
        public EcEmiGroup DcGrp
        {
            get { return GetGrp(DcGrpName); }
        }
        public EcEmiGroup FeaturesGrp
        {
            get { return GetGrp(FeaturesGrpName); }
        }
        public EcEmiGroup ParamsGrp
        {
            get { return GetGrp(ParamsGrpName); }
        }

        /// <summary>
        /// Starts from built-in defaults; LanguageId and SortId stay 0 and FileName stays null,
        /// since FileName is never written or read by the XML code.
        /// </summary>
        public EcEmi()
        {
            Groups = new Dictionary<string, EcEmiGroup>();
            ImageData16X14 = null;
            Name = "Template";
            Description = "Defaults";
            ReadOnly = false;
            Hash = "";
            LoadDefaultGroups();
        }

        /// <summary>
        /// The fingerprint covers only the serialized settings, so two profiles that differ only in
        /// icon or stored hash produce the same string.
        /// </summary>
        public static string BuildHash(EcEmi emi)
        {
            // In the AssertArgument pattern used throughout, a true result means the check failed
            // and the method returns early.
            if(Logger.InternalError.AssertArgument(emi != null, "EcEmiManager.BuildHash(): emi is null!"))
                return null;
            using (MemoryStream stream = new MemoryStream())
            {
                // first clear the internal hash that is part of the whole serialized emi
                string internalHash = emi.Hash;
                // Without blanking Hash first, the previously stored hash would be hashed too and
                // the result would change on every rebuild.
                emi.Hash = "";
                // secondly clear the picture data. We want to have a hash only controled by master settings
                byte[] pictureData = emi.ImageData16X14;
                emi.ImageData16X14 = null;
                emi.Save(stream);
                // Both fields are put back right after serializing so the caller's object looks
                // unchanged.
                emi.ImageData16X14 = pictureData;
                emi.Hash = internalHash;
                using (System.Security.Cryptography.MD5 md5Builder = System.Security.Cryptography.MD5.Create())
                    return EcTypeConverter.ConvertByteArrayToString(md5Builder.ComputeHash(stream.ToArray()));
            }
        }

        private EcEmiGroup GetGrp(string grpName)
        {
            if(Logger.InternalError.AssertArgument(!string.IsNullOrEmpty(grpName), "GetGrp: grpName is null!"))
                return null;

            if(Logger.InternalError.AssertArgument(Groups.ContainsKey(grpName), "GetGrp: grpName not found!"))
                return null;
            return Groups[grpName];
        }

        /// <summary>
        /// Defines which groups and properties exist at all: because loading skips unknown groups
        /// and, outside Params, unknown properties, only names listed here survive a load.
        /// Properties given no DataType default to EString.
        /// </summary>
        private void LoadDefaultGroups()
        {
            EcEmiGroup emiGroup = new EcEmiGroup();

            emiGroup.Visible = true;
            emiGroup.AddProperty("UnitName", new EcEmiProperty { Visible = true });

            // CycleTime has no DataType and is therefore EString, yet GetAsUint32 still parses its
            // "1000" to 1000, since only EBoolean gets special handling there.
            emiGroup.AddProperty("CycleTime", new EcEmiProperty { Visible = true, Value = "1000" });
            // A semicolon-separated list kept as one plain string; nothing in this file splits it.
            emiGroup.AddProperty("CycleTimeList", new EcEmiProperty { Value = "250;500;1000;2000" });

            emiGroup.AddProperty("InitCmdsRetries", new EcEmiProperty { DataType = EcEmiProperty.EDataType.EUint32, Visible = true, Value = "3" });

            emiGroup.AddProperty("MaxSlaveCount", new EcEmiProperty { DataType = EcEmiProperty.EDataType.EUint32, Value = "0" });
            emiGroup.AddProperty("SlaveStartAddress", new EcEmiProperty { DataType = EcEmiProperty.EDataType.EUint32, Value = "1" });

            emiGroup.AddProperty("MdpScan", new EcEmiProperty { DataType = EcEmiProperty.EDataType.EBoolean, Value = "True" });

            emiGroup.AddProperty("ByteAlignProcessImage", new EcEmiProperty { DataType = EcEmiProperty.EDataType.EBoolean, Value = "False" });
            emiGroup.AddProperty("WordAlignEthercatDatagrams", new EcEmiProperty { DataType = EcEmiProperty.EDataType.EBoolean, Value = "True" });
            emiGroup.AddProperty("EditCompleteVariableName", new EcEmiProperty { DataType = EcEmiProperty.EDataType.EBoolean, Value = "False" });

            emiGroup.AddProperty("ProcessImageWithHeaders", new EcEmiProperty { DataType = EcEmiProperty.EDataType.EUint32, Value = "0" });

            emiGroup.AddProperty("OutputPortVendorId", new EcEmiProperty { DataType = EcEmiProperty.EDataType.EUint32, Value = "0" });
            emiGroup.AddProperty("CyclicFrameLayout", new EcEmiProperty { DataType = EcEmiProperty.EDataType.EUint32, Value = "0" });

            AddPropertyGroup(MasterGrpName, emiGroup);

            EcEmiGroup grp = new EcEmiGroup();

            // The group starts hidden, but loading overwrites Visible from the file's attribute.
            grp.Visible = false;

            grp.AddProperty("FoE", new EcEmiProperty { DataType = EcEmiProperty.EDataType.EBoolean, Visible = true, Value = "True" });
            grp.AddProperty("SoE", new EcEmiProperty { DataType = EcEmiProperty.EDataType.EBoolean, Visible = true, Value = "True" });
            grp.AddProperty("ExportVariables", new EcEmiProperty { DataType = EcEmiProperty.EDataType.EBoolean, Visible = false, Value = "False" });
            grp.AddProperty("ExportSlaveNameWithType", new EcEmiProperty { Visible = true, DataType = EcEmiProperty.EDataType.EBoolean, Value = "False"});
            grp.AddProperty("LockVariables", new EcEmiProperty { DataType = EcEmiProperty.EDataType.EBoolean, Value = "False" });
            grp.AddProperty("ShowVariableChart", new EcEmiProperty { DataType = EcEmiProperty.EDataType.EBoolean, Value = "True" });
            grp.AddProperty("ShowVariableComments", new EcEmiProperty { DataType = EcEmiProperty.EDataType.EBoolean, Value = "False" });

            AddPropertyGroup(FeaturesGrpName, grp);

            EcEmiGroup localGroup = new EcEmiGroup();

            localGroup.Visible = true;

            // No Value is set, so it stays "" and GetAsUint32 yields 0 until a file supplies one.
            localGroup.AddProperty("NetworkAdapter", new EcEmiProperty { DataType = EcEmiProperty.EDataType.EUint32, Visible = true });

            AddPropertyGroup(LocalSystemGrpName, localGroup);

            EcEmiGroup remoteGroup = new EcEmiGroup();

            remoteGroup.Visible = true;

            remoteGroup.AddProperty("IPAddress", new EcEmiProperty { Visible = true, Value = "127.0.0.1" });
            remoteGroup.AddProperty("Port", new EcEmiProperty { DataType = EcEmiProperty.EDataType.EUint32, Visible = true, Value = "6000" });
            remoteGroup.AddProperty("MasterInstance", new EcEmiProperty { DataType = EcEmiProperty.EDataType.EUint32, Visible = true, Value = "0" });

            AddPropertyGroup(RemoteSystemGrpName, remoteGroup);

            EcEmiGroup dcGroup = new EcEmiGroup();

            dcGroup.Visible = true;

            dcGroup.AddProperty("ClockAdjustment", new EcEmiProperty { DataType = EcEmiProperty.EDataType.EUint32, Visible = true });

            dcGroup.AddProperty("ContinuousPropagationCompensation", new EcEmiProperty { DataType = EcEmiProperty.EDataType.EBoolean, Visible = true });
            dcGroup.AddProperty("SyncWindowMonitoring", new EcEmiProperty { DataType = EcEmiProperty.EDataType.EBoolean, Visible = true });

            dcGroup.AddProperty("ShowExternalMode", new EcEmiProperty { DataType = EcEmiProperty.EDataType.EBoolean, Value="True" });

            AddPropertyGroup(DcGrpName, dcGroup);

            // Starts empty, and since it is the only group whose DeserializeFromXml adds unknown
            // properties, its contents come entirely from the loaded file.
            EcEmiGroup paramsGroup = new EcEmiGroup();

            paramsGroup.Visible = true;

            AddPropertyGroup(ParamsGrpName, paramsGroup);
        }

        /// <summary>
        /// The group's Name is overwritten with the key, and Dictionary.Add throws
        /// ArgumentException if a group of that name already exists.
        /// </summary>
        internal void AddPropertyGroup(string groupName, EcEmiGroup group)
        {
            if (Logger.InternalError.AssertArgument(group != null && groupName != null, "group or groupName is null"))
                return;
            group.Name = groupName;
            Groups.Add(group.Name, group);
        }

        /// <summary>
        /// Writes to the stream the global IO manager creates for Name. Exceptions are logged
        /// rather than rethrown, so a failed save shows up only in the log.
        /// </summary>
        public void Save()
        {
            try
            {
                using (var stream = EcAppInstance.GlobalIoManager.CreateEmi(Name))
                    Save(stream);
            }
            catch (Exception e)
            {
                LogManager.GlobalLogger.LogException("EcEmiManager.Save('" + Description + "')", e);
            }
        }


        /// <summary>
        /// FileMode.Create truncates an existing file, and write failures are logged rather than
        /// rethrown.
        /// </summary>
        public void Export(string fileName)
        {
            if (Logger.InternalError.AssertArgument(!string.IsNullOrEmpty(fileName), null))
                return;
            try
            {
                using (var stream = File.Open(fileName, FileMode.Create, FileAccess.Write))
                    Save(stream);
            }
            catch (Exception e)
            {
                LogManager.GlobalLogger.LogException("EcEmiManager.Export('" + Description + "')", e);
            }
        }

        /// <summary>
        /// The whole document is built in a memory buffer first, so the target stream receives data
        /// only after serialization has fully run. The target stream is not closed here.
        /// </summary>
        internal void Save(Stream stream)
        {
            MemoryStream memoryStream = new MemoryStream();
            XmlWriterSettings settings = new XmlWriterSettings { Indent = true, IndentChars = "   " };
            using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream, settings))
            {
                xmlWriter.WriteStartDocument();

                SerializeToXml(xmlWriter);

                xmlWriter.WriteEndDocument();
                // Flush pushes the writer's buffered text into memoryStream; without it the copy
                // could miss the document's end.
                xmlWriter.Flush();
                // Rewinds the buffer so CopyStream reads from its start rather than from the end
                // where writing stopped.
                memoryStream.Position = 0;

                EcXmlUtility.CopyStream(memoryStream, stream);
            }
        }

        /// <summary>
        /// Writes the Name, Description, ReadOnly, optional image, LanguageId, SortId and Hash
        /// elements, then one PropertyGroup per entry in Groups. Reading looks each element up by
        /// name, so their order does not matter on load, and the Version attribute is written but
        /// never checked.
        /// </summary>
        internal void SerializeToXml(XmlWriter writer)
        {
            if (Logger.InternalError.AssertArgument(writer != null, null))
                return;
            writer.WriteStartElement("Emi");
            writer.WriteAttributeString("Version", "1.0");

            writer.WriteElementString("Name", Name);
            writer.WriteElementString("Description", Description);
            writer.WriteElementString("ReadOnly", ReadOnly.ToString());
            if (ImageData16X14 != null)
                writer.WriteElementString("ImageData16X14", EcXmlUtility.ToHexBinary(ImageData16X14));
            writer.WriteElementString("LanguageId", LanguageId.ToString());
            writer.WriteElementString("SortId", SortId.ToString());
            writer.WriteElementString("Hash", Hash);
            foreach (var emiGroup in Groups)
                emiGroup.Value.SerializeToXml(writer, emiGroup.Key);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Every header element is optional: a missing element leaves the current value, which is
        /// the constructor default on a fresh object.
        /// </summary>
        internal void DeserializeFromXml(XPathNavigator emiNode)
        {
            if (Logger.InternalError.AssertArgument(emiNode != null, "emiNode is null"))
                return;
            XPathNavigator node = emiNode.SelectSingleNode("Name");
            if (node != null)
            {
                Name = node.Value;
            }
            node = emiNode.SelectSingleNode("Description");
            if (node != null)
            {
                Description = node.Value;
            }
            node = emiNode.SelectSingleNode("ReadOnly");
            if (node != null)
            {
                ReadOnly = EcXmlUtility.ParseBoolean(node.Value);
            }
            node = emiNode.SelectSingleNode("ImageData16X14");
            if (node != null)
            {
                // The hex text written by ToHexBinary is handed to EcXmlUtility.EncodeImage to
                // produce the byte array.
                ImageData16X14 = EcXmlUtility.EncodeImage(node.Value);
            }
            node = emiNode.SelectSingleNode("LanguageId");
            if (node != null)
            {
                int val = EcXmlUtility.ParseInt(node.Value, null, null);
                // A result of Int32.MaxValue counts as a parse failure and leaves the field
                // unchanged, so that exact value cannot be loaded.
                if (val != Int32.MaxValue)
                    LanguageId = val;
            }
            node = emiNode.SelectSingleNode("SortId");
            if (node != null)
            {
                int val = EcXmlUtility.ParseInt(node.Value, null, null);
                if (val != Int32.MaxValue)
                    SortId = val;
            }
            node = emiNode.SelectSingleNode("Hash");
            if (node != null)
            {
                Hash = node.Value;
            }
            // Groups are matched by their Name attribute; groups that are nameless or unknown are
            // skipped, and groups missing from the file keep their defaults.
            XPathNodeIterator groupNodeIt = emiNode.Select("PropertyGroup");
            while (groupNodeIt.MoveNext())
            {
                string groupName = groupNodeIt.Current.GetAttribute("Name", "");
                if(!string.IsNullOrEmpty(groupName) && Groups.ContainsKey(groupName))
                    Groups[groupName].DeserializeFromXml(groupNodeIt.Current);
            }
        }

        /// <summary>
        /// Reads through the global IO manager's stream for emiName. Exceptions, including XML
        /// parse errors, are logged and swallowed, so callers cannot tell from the call itself
        /// whether loading succeeded.
        /// </summary>
        public void Load(string emiName)
        {
            try
            {
                var stream = EcAppInstance.GlobalIoManager.GetReadEmiStream(emiName);
                Load(stream);
                EcAppInstance.GlobalIoManager.ReleaseStream(stream);
            }
            catch (Exception e)
            {
                LogManager.GlobalLogger.LogException("EcEmiManager.Load('" + emiName + "')", e);
            }
        }

        public void Load(Stream stream)
        {
            if(Logger.InternalError.AssertArgument(stream != null, "EcEmi.Load(): stream is null!"))
                return;
            // Parses the whole stream; if the root element is not Emi, SelectSingleNode returns
            // null and DeserializeFromXml asserts and leaves the defaults in place.
            XPathDocument document = new XPathDocument(stream);
            DeserializeFromXml(document.CreateNavigator().SelectSingleNode("Emi"));
        }

        /// <summary>
        /// Copies by round-tripping through XML into a fresh default EcEmi, so only serialized
        /// fields carry over and FileName does not. Exceptions from Save propagate, while load
        /// failures are logged and give null.
        /// </summary>
        public EcEmi Clone()
        {
            var newEmi = new EcEmi();
            using (MemoryStream stream = new MemoryStream())
            {
                Save(stream);
                try
                {
                    // Save leaves the stream positioned at its end, so it must be rewound before
                    // reading it back.
                    stream.Position = 0;
                    newEmi.Load(stream);

                    // The copy gets a blank hash so it does not carry the original's fingerprint.
                    newEmi.Hash = "";

                    return newEmi;
                }
                catch (Exception e)
                {
                    LogManager.GlobalLogger.LogException("EcEmiManager.Clone()", e);
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Holds one group's flags and its properties keyed by name; the key also ends up in each
    /// property's Name.
    /// </summary>
    public class EcEmiGroup
    {
        public string Name { get; set; }
        public bool Visible { get; set; }
        public bool Fixed { get; set; }
        public Dictionary<string, EcEmiProperty> Properties { get; private set; }

        /// <summary>
        /// A missing name raises KeyNotFoundException, which is caught, logged as a warning and
        /// turned into null, so callers must check for null.
        /// </summary>
        public EcEmiProperty this[string propertyName] {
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

        public EcEmiGroup()
        {
            Properties = new Dictionary<string, EcEmiProperty>();
        }

        /// <summary>
        /// MemberwiseClone copies Name, Visible and Fixed, and the dictionary is then replaced with
        /// one holding cloned properties, so edits to the copy do not reach the original.
        /// </summary>
        internal EcEmiGroup Clone()
        {
            EcEmiGroup newGroup = (EcEmiGroup) MemberwiseClone();
            newGroup.Properties = new Dictionary<string, EcEmiProperty>();
            foreach (var property in Properties)
            {
                newGroup.Properties.Add(property.Key, property.Value.Clone());
            }
            return newGroup;
        }

        /// <summary>
        /// Sets the property's Name from the key; a duplicate name makes Dictionary.Add throw
        /// ArgumentException.
        /// </summary>
        public void AddProperty(string propertyName, EcEmiProperty property)
        {
            if(Logger.InternalError.AssertArgument(property != null && propertyName != null, "property or propertyName is null"))
                return;

            property.Name = propertyName;
            Properties.Add(property.Name, property);
        }

        /// <summary>
        /// The group name is passed in separately; EcEmi passes the dictionary key.
        /// </summary>
        internal void SerializeToXml(XmlWriter writer, string groupName)
        {
            if (Logger.InternalError.AssertArgument(writer != null, "writer is null"))
                return;
            writer.WriteStartElement("PropertyGroup");
            writer.WriteAttributeString("Name", groupName);

            EcXmlUtility.WriteOptionalBoolAttr(writer, "Visible", this.Visible);
            EcXmlUtility.WriteOptionalBoolAttr(writer, "Fixed", this.Fixed);
            foreach (var prop in Properties)
                prop.Value.SerializeToXml(writer, prop.Key);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Visible and Fixed are always reassigned from the attributes, so file values replace the
        /// constructor defaults.
        /// </summary>
        internal void DeserializeFromXml(XPathNavigator groupNode)
        {
            if (Logger.InternalError.AssertArgument(groupNode != null, "groupNode is null"))
                return;
            string visible = groupNode.GetAttribute("Visible", "");
            Visible = EcXmlUtility.ParseBoolean(visible);
            visible = groupNode.GetAttribute("Fixed", "");
            Fixed = EcXmlUtility.ParseBoolean(visible);
            var propertyNodeIt = groupNode.Select("Property");

            while (propertyNodeIt.MoveNext())
            {
                string propertyName = propertyNodeIt.Current.GetAttribute("Name", "");
                if (!string.IsNullOrEmpty(propertyName))
                {
                    // For example, a Property named Foo in the Params group is created and then
                    // filled, while the same element inside Master is skipped.
                    if (!Properties.ContainsKey(propertyName))
                    {
                        if (!Name.Equals(EcEmi.ParamsGrpName))
                            continue;
                        Properties.Add(propertyName, new EcEmiProperty());
                    }
                    Properties[propertyName].DeserializeFromXml(propertyNodeIt.Current, propertyName);
                }
            }
        }
    }

    /// <summary>
    /// Keeps Value, Min and Max as text, and DataType decides how Get converts them.
    /// </summary>
    public class EcEmiProperty
    {
        public enum EDataType
        {
            EString,
            EBoolean,
            EUint32
        }
        public enum EObject
        {
            EMin,
            EMax,
            EValue
        }

        public string Description { get; set; }
        public string Name { get; set; }
        public bool Visible { get; set; }
        public bool Fixed { get; set; }
        /// <summary>
        /// When true, the Value element is left out on save, so a reload keeps whatever Value the
        /// default profile set.
        /// </summary>
        public bool Default { get; set; }
        public string Min { get; set; }
        public string Max { get; set; }
        public string Value { get; set; }
        public EDataType DataType { get; set; }
        
        /// <summary>
        /// Strings start as "", so the IsNullOrEmpty checks in SerializeToXml skip unset fields;
        /// DataType starts as EString, the enum's first member.
        /// </summary>
        public EcEmiProperty()
        {
            Min = "";
            Max = "";
            Value = "";
            Name = "";
            Description = "";
        }

        /// <summary>
        /// A shallow copy is enough because every field is a string, a bool or an enum.
        /// </summary>
        internal EcEmiProperty Clone()
        {
            return (EcEmiProperty)MemberwiseClone();
        }

        /// <summary>
        /// Picks the text stored for Value, Min or Max.
        /// </summary>
        private string GetAsString(EObject obj)
        {
            string asString = "";
            switch (obj)
            {
                case EObject.EValue:
                    asString = Value;
                    break;
                case EObject.EMin:
                    asString = Min;
                    break;
                    case EObject.EMax:
                    asString = Max;
                    break;
                default:
                    break;
            }
            return asString;
        }
        
        /// <summary>
        /// Boolean.TryParse accepts "True" or "false" in any letter case; anything else, including
        /// "1" or "", yields false.
        /// </summary>
        public bool GetAsBoolean(EObject obj)
        {
            bool result;
            if(Boolean.TryParse(GetAsString(obj), out result))
                return result;
            return false;
        }
        
        /// <summary>
        /// For EBoolean properties, "True" gives 1 and anything else gives 0. For other types the
        /// text is parsed as UInt32, so "1000" gives 1000, while "", "-1" or text above 4294967295
        /// gives 0.
        /// </summary>
        public UInt32 GetAsUint32(EObject obj)
        {
            if (DataType == EDataType.EBoolean)
                return GetAsBoolean(obj) ? (UInt32) 1 : (UInt32) 0;
            UInt32 result;
            if (UInt32.TryParse(GetAsString(obj), out result))
                return result;
            return 0;
        }

        /// <summary>
        /// The result is boxed as bool, UInt32 or string according to DataType, so callers must
        /// cast to match.
        /// </summary>
        public object Get(EObject obj)
        {
            switch (DataType)
            {
                case EDataType.EBoolean:
                    return GetAsBoolean(obj); 
                case EDataType.EUint32:
                    return GetAsUint32(obj);
                case EDataType.EString:
                default:
                    return GetAsString(obj);
            }
        }

        /// <summary>
        /// Description, Min and Max are written only when not empty. DataType is stored only as an
        /// attribute of the Value element, so a property whose Value is skipped keeps, on reload,
        /// the DataType its default definition had.
        /// </summary>
        internal void SerializeToXml(XmlWriter writer, string propertyName)
        {
            if (Logger.InternalError.AssertArgument(writer != null, "writer is null"))
                return;
            writer.WriteStartElement("Property");
            writer.WriteAttributeString("Name", propertyName);

            EcXmlUtility.WriteOptionalBoolAttr(writer, "Visible", this.Visible);
            EcXmlUtility.WriteOptionalBoolAttr(writer, "Fixed", this.Fixed);
            EcXmlUtility.WriteOptionalBoolAttr(writer, "Default", this.Default);
            if(!string.IsNullOrEmpty(Description))
                writer.WriteElementString("Description", Description);
            if (!string.IsNullOrEmpty(Min))
                writer.WriteElementString("Min", Min);
            if (!string.IsNullOrEmpty(Max))
                writer.WriteElementString("Max", Max);
            if (!Default && !string.IsNullOrEmpty(Value))
            {
                writer.WriteStartElement("Value");
                writer.WriteAttributeString("DataType", DataType.GetName());
                writer.WriteValue(Value);
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }
        /// <summary>
        /// The three flag attributes are always overwritten, while Description, Min, Max and Value
        /// change only when their element is present.
        /// </summary>
        internal void DeserializeFromXml(XPathNavigator propertyNode, string propertyName)
        {
            if (Logger.InternalError.AssertArgument(propertyNode != null, "propertyNode is null"))
                return;
            Name = propertyName;
            string attrValue = propertyNode.GetAttribute("Visible", "");
            Visible = EcXmlUtility.ParseBoolean(attrValue);
            attrValue = propertyNode.GetAttribute("Fixed", "");
            Fixed = EcXmlUtility.ParseBoolean(attrValue);
            attrValue = propertyNode.GetAttribute("Default", "");
            Default = EcXmlUtility.ParseBoolean(attrValue);
            XPathNavigator node = propertyNode.SelectSingleNode("Description");
            if (node != null)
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
            if (node != null)
            {
                attrValue = node.GetAttribute("DataType", "");
                if (!string.IsNullOrEmpty(attrValue))
                {
                    // DataType changes only when the Value element carries the attribute; unknown
                    // text maps to EString.
                    DataType = EcEmiManagerHelper.Parse(DataType, attrValue);
                }
                Value = node.Value;
            }
        }
    }

    /// <summary>
    /// Maps EDataType to the names written in the DataType attribute and back; the three names
    /// round-trip exactly, and any other name falls back to EString.
    /// </summary>
    public static class EcEmiManagerHelper
    {
        public static string GetName(this EcEmiProperty.EDataType input)
        {
            switch (input)
            {
                case EcEmiProperty.EDataType.EBoolean:
                    return "Boolean";
                case EcEmiProperty.EDataType.EUint32:
                    return "Uint32";
                case EcEmiProperty.EDataType.EString:
                default:
                    return "String";
            }
        }

        public static EcEmiProperty.EDataType Parse(this EcEmiProperty.EDataType input, string value)
        {
            switch (value)
            {
                case "Boolean":
                    return EcEmiProperty.EDataType.EBoolean;
                case "Uint32":
                    return EcEmiProperty.EDataType.EUint32;
                case "String":
                default:
                    return EcEmiProperty.EDataType.EString;
            }
        }
    }
}
