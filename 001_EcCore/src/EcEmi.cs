/*
 * Holds one EtherCAT network interchange description: header fields plus a dictionary of named
 * property groups, which the constructor fills with seven default groups. Saving writes the header
 * and then each group and its properties as an indented XML document, built in memory and then
 * copied to a stream, a project file or an export path. Loading reads an "Emi" root back over the
 * current values, so elements missing from the file keep what the object already holds, and only
 * groups already in the dictionary are filled. BuildHash and Clone both reuse this XML round trip.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using EcResources.Logger;
using System.IO;
using System.Security.Cryptography;
using EcEniEngine;

namespace EcCore
{
    /// <summary>
    /// ETG.2100 S (R) V1.1.x 5.4 "Export Of EtherCAT Configuration (Network interchange)".
    /// Represents an network interchange file.
    /// </summary>
    public class EcEmi
    {
        #region Constants
        /// <summary>
        /// Group names serve both as keys of Groups and as the Name attribute of each PropertyGroup
        /// element. DeserializeFromXml matches groups in a file against these keys, and the
        /// EcEmiGroup loader compares a group's Name against ParamsGrpName.
        /// </summary>
        public const string MasterGrpName = "Master";
        public const string LocalSystemGrpName = "LocalSystem";
        public const string RemoteSystemGrpName = "RemoteSystem";
        public const string OfflineDiagnosisGrpName = "OfflineDiagnosis";
        public const string DcGrpName = "DC";
        public const string FeaturesGrpName = "Features";
        public const string ParamsGrpName = "Params";
        #endregion

        #region Properties
        /// <summary>
        /// Small image bytes. When non-null they are written as a hex binary element; BuildHash
        /// leaves them out of the hashed content.
        /// </summary>
        public Byte[] ImageData16X14 { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// ETG.2000 applies Version 1.0 for EMI files through WebDeploy.
        /// To support to different EMIs with same name, we need to use a unique EMI file name.
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// Also labels the log entry when Save or Export fails.
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// indicates whether at tag for reading and writing is present or not
        /// </summary>
        public Boolean ReadOnly { get; set; }
        /// <summary>
        ///  the language id associated to the name and description.
        /// </summary>
        public int LanguageId { get; set; }
        /// <summary>
        ///  the sort key which will be used when presenting the description.
        /// </summary>
        public int SortId { get; set; }

        /// <summary>
        /// MD5 hash of the EMI (without current Hash value!) See ETG.2001
        /// </summary>
        public String Hash { get; set; }
        /// <summary>
        /// Keyed by group name. The constructor fills it with seven default groups, this class adds
        /// to it only through AddPropertyGroup, and groups are serialized in the order the
        /// dictionary enumerates them.
        /// </summary>
        internal Dictionary<String, EcEmiGroup> Groups { get; private set; }


        /// <summary>
        /// Each group accessor goes through GetGrp, so it yields null after an assertion if its
        /// name is not in Groups. After construction all seven names are present.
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

        public EcEmiGroup OfflineDiagnosisGrp
        {
            get { return GetGrp(OfflineDiagnosisGrpName); }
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

        #endregion
        #region Construction
        /// <summary>
        /// Constructs an <c>EcEmi</c>.
        /// </summary>
        public EcEmi()
        {
            //EMI file
            Groups = new Dictionary<string, EcEmiGroup>();
            ImageData16X14 = null;
            // Placeholders. Save() uses Name to create the project file, and Load may overwrite
            // both values.
            Name = "Template";
            Description = "Defaults";
            ReadOnly = false;

            // Empty until a loaded file supplies a value; Clone resets a copy back to empty.
            Hash = "";

            // Must run after Groups is created, because AddPropertyGroup adds into that
            // dictionary.
            LoadDefaultGroups();
        }
        #endregion

        #region Functions
        /// <summary>
        /// Generates a MD5 hash over an EMI file.
        /// </summary>
        /// <param name="emi">The EMI.</param>
        /// <returns>The MD5 hash.</returns>
        public static string BuildHash(EcEmi emi)
        {
            //Check parameters
            if (InternalError.AssertArgument(emi != null, "EcEmiManager.BuildHash(): emi is null!")) return null;
            //Create an EMI file in memory
            using (MemoryStream memStream = new MemoryStream())
            {
                // Hash and image are blanked while serializing, so the digest depends on neither.
                // A stored hash can therefore sit inside the file without changing the value it is
                // checked against. The Hash element is still written, empty, and the image element
                // is omitted.
                string storeHash = emi.Hash;
                byte[] storeDic = emi.ImageData16X14;
                emi.Hash = "";
                emi.ImageData16X14 = null;
                //Save emi without Hash and Dic to memory
                emi.Save(memStream);
                // Restored right after saving, so the caller's object keeps both values.
                emi.ImageData16X14 = storeDic;
                emi.Hash = storeHash;

                //Calculate a MD5 hash over the network interchange file
                using (MD5 md5 = MD5.Create())
                {
                    // The digest covers the exact serialized bytes, indentation included. Any
                    // change in formatting, group or property order, or values gives a different
                    // hash.
                    Byte[] emiArray = memStream.ToArray();
                    return EcTypeConverter.ConvertByteArrayToString(md5.ComputeHash(emiArray));
                }
            }
        }

        /// <summary>
        /// An empty name, or a name that is not a key in Groups, is reported through AssertArgument
        /// and gives null instead of a KeyNotFoundException.
        /// </summary>
        private EcEmiGroup GetGrp(string grpName)
        {
            //Check parameters
            if (InternalError.AssertArgument(!String.IsNullOrEmpty(grpName), "GetGrp: grpName is null!")) return null;

            if (InternalError.AssertArgument(Groups.ContainsKey(grpName), "GetGrp: grpName not found!"))
                return null;
            return Groups[grpName];
        }

        /// <summary>
        /// Loads all default property groups with default values based on ETG.2100 S (R) V1.1.x
        /// </summary>
        void LoadDefaultGroups()
        {
            // Properties created without a DataType keep the enum's first member, EString. So
            // UnitName, CycleTime and CycleTimeList are strings, and GetAsUint32 still parses
            // CycleTime "1000" as 1000.
            EcEmiGroup masterGrp = new EcEmiGroup { Visible = true };
            masterGrp.AddProperty("UnitName", new EcEmiProperty {Visible = true});
            masterGrp.AddProperty("CycleTime", new EcEmiProperty {Visible = true, Value = "1000"});
            // A semicolon-separated list kept as one string; nothing in this class splits it.
            masterGrp.AddProperty("CycleTimeList", new EcEmiProperty { Value = "250;500;1000;2000" });
            masterGrp.AddProperty("InitCmdsRetries", new EcEmiProperty {DataType = EcEmiProperty.EDataType.EUint32 , Visible = true, Value = "3"});
            masterGrp.AddProperty("MaxSlaveCount", new EcEmiProperty {DataType = EcEmiProperty.EDataType.EUint32 , Value = "0"});
            masterGrp.AddProperty("SlaveStartAddress", new EcEmiProperty {DataType = EcEmiProperty.EDataType.EUint32 , Value = "1"});
            masterGrp.AddProperty("MdpScan", new EcEmiProperty {DataType = EcEmiProperty.EDataType.EBoolean , Value = "True"});
            masterGrp.AddProperty("ByteAlignProcessImage", new EcEmiProperty {DataType = EcEmiProperty.EDataType.EBoolean , Value = "False"});
            masterGrp.AddProperty("WordAlignEthercatDatagrams", new EcEmiProperty {DataType = EcEmiProperty.EDataType.EBoolean , Value = "True"});
            masterGrp.AddProperty("EditCompleteVariableName", new EcEmiProperty {DataType = EcEmiProperty.EDataType.EBoolean , Value = "False"});
            masterGrp.AddProperty("ProcessImageWithHeaders", new EcEmiProperty {DataType = EcEmiProperty.EDataType.EUint32 , Value = "0"});
            masterGrp.AddProperty("OutputPortVendorId", new EcEmiProperty {DataType = EcEmiProperty.EDataType.EUint32 , Value = "0"});
            masterGrp.AddProperty("CyclicFrameLayout", new EcEmiProperty {DataType = EcEmiProperty.EDataType.EUint32, Value = "0"});
            masterGrp.AddProperty("EtherTypeUdp", new EcEmiProperty {DataType = EcEmiProperty.EDataType.EBoolean , Value = "False"});
            AddPropertyGroup(MasterGrpName, masterGrp);

            // The Features group itself is not visible, while several of its properties are. The
            // flags are only stored here and written as optional XML attributes.
            EcEmiGroup featureGrp = new EcEmiGroup { Visible = false };
            featureGrp.AddProperty("FoE", new EcEmiProperty {DataType = EcEmiProperty.EDataType.EBoolean , Visible = true, Value = "True"});
            featureGrp.AddProperty("SoE", new EcEmiProperty {DataType = EcEmiProperty.EDataType.EBoolean , Visible = true, Value = "True"});
            featureGrp.AddProperty("ExportVariables", new EcEmiProperty {DataType = EcEmiProperty.EDataType.EBoolean , Visible = false, Value = "False"});
            featureGrp.AddProperty("ExportSlaveNameWithType", new EcEmiProperty { Visible = true, DataType = EcEmiProperty.EDataType.EBoolean, Value = "False" });
            featureGrp.AddProperty("LockVariables", new EcEmiProperty {DataType = EcEmiProperty.EDataType.EBoolean , Value = "False"});
            featureGrp.AddProperty("ShowVariableChart", new EcEmiProperty {DataType = EcEmiProperty.EDataType.EBoolean , Value = "True"});
            featureGrp.AddProperty("ShowVariableComments", new EcEmiProperty {DataType = EcEmiProperty.EDataType.EBoolean , Value = "False"});
            AddPropertyGroup(FeaturesGrpName, featureGrp);

            EcEmiGroup localSystemGrp = new EcEmiGroup {Visible = true};
            localSystemGrp.AddProperty("NetworkAdapter", new EcEmiProperty {DataType = EcEmiProperty.EDataType.EUint32 , Visible = true});
            AddPropertyGroup(LocalSystemGrpName, localSystemGrp);

            EcEmiGroup remoteSystemGrp = new EcEmiGroup {Visible = true};
            remoteSystemGrp.AddProperty("IPAddress", new EcEmiProperty {Visible = true, Value = "127.0.0.1"});
            remoteSystemGrp.AddProperty("Port", new EcEmiProperty {DataType = EcEmiProperty.EDataType.EUint32 , Visible = true, Value = "6000"});
            remoteSystemGrp.AddProperty("MasterInstance", new EcEmiProperty {DataType = EcEmiProperty.EDataType.EUint32 , Visible = true, Value = "0"});
            AddPropertyGroup(RemoteSystemGrpName, remoteSystemGrp);

            // OfflineDiagnosis and Params start with no properties. On load, EcEmiGroup adds
            // unknown properties only to the Params group, so OfflineDiagnosis gains properties
            // only when code adds them.
            EcEmiGroup offlineDiagnosticGrp = new EcEmiGroup {Visible = true};
            AddPropertyGroup(OfflineDiagnosisGrpName, offlineDiagnosticGrp);

            EcEmiGroup dcGrp = new EcEmiGroup { Visible = true };
            // ClockAdjustment, ContinuousPropagationCompensation and SyncWindowMonitoring have no
            // default Value. They are written without a Value element and read as 0 or false by
            // the GetAs methods until a file supplies one.
            dcGrp.AddProperty("ClockAdjustment", new EcEmiProperty {DataType = EcEmiProperty.EDataType.EUint32 , Visible = true});
            dcGrp.AddProperty("ContinuousPropagationCompensation", new EcEmiProperty {DataType = EcEmiProperty.EDataType.EBoolean , Visible = true});
            dcGrp.AddProperty("ShowContinuousPropagationCompensation", new EcEmiProperty {DataType = EcEmiProperty.EDataType.EBoolean , Value = "False"});
            dcGrp.AddProperty("SyncWindowMonitoring", new EcEmiProperty {DataType = EcEmiProperty.EDataType.EBoolean , Visible = true});
            dcGrp.AddProperty("ShowExternalMode", new EcEmiProperty { DataType = EcEmiProperty.EDataType.EBoolean, Value = "True" });
            AddPropertyGroup(DcGrpName, dcGrp);

            EcEmiGroup paramsGrp = new EcEmiGroup { Visible = true };
            AddPropertyGroup(ParamsGrpName, paramsGrp);

        }

        /// <summary>
        /// Copies the key into group.Name, because EcEmiGroup checks that name against
        /// ParamsGrpName when loading. Dictionary.Add throws ArgumentException on a duplicate name,
        /// while a null argument is only asserted and ignored.
        /// </summary>
        internal void AddPropertyGroup(string groupName, EcEmiGroup group)
        {
            //Check parameters
            if (InternalError.AssertArgument(group != null && groupName != null,
                "group or groupName is null")) return;

            group.Name = groupName;
            Groups.Add(group.Name, group);
        }

        /// <summary>
        ///  Save Network Interchange to intern project folder.
        /// </summary>
        public void Save()
        {
            // Failures are logged and swallowed; FileName is set to the written file only when
            // the file was written.
            try
            {
                //Call version "Save" and pass network interchange file stream.
                using (Stream stream = EcAppInstance.GlobalIoManager.CreateEmi(Name))
                {
                    // If CreateEmi returns a stream that is not a FileStream, FileName becomes
                    // null.
                    Save(stream);
                    FileName = (stream as FileStream)?.Name;
                }
            }
            catch (Exception e)
            {
                LogManager.GlobalLogger.LogException(
                    "EcEmiManager.Save('" + Description + "')", e);
                return;
            }
        }

        /// <summary>
        /// Exports network interchange file to filename.
        /// </summary>
        /// <param name="fileName">File name.</param>
        public void Export(string fileName)
        {
            //Check parameters
            if (InternalError.AssertArgument(!string.IsNullOrEmpty(fileName), null)) return;

            try
            {
                // FileMode.Create overwrites an existing file at that path. Errors from opening or
                // writing are logged and not rethrown, so the method returns normally either way.
                using (FileStream stream = File.Open(
                    fileName,FileMode.Create, FileAccess.Write))
                {
                    Save(stream);
                }
            }catch (Exception e)
            {
                LogManager.GlobalLogger.LogException(
                    "EcEmiManager.Export('" + Description + "')", e);
            } 
        }

        /// <summary>
        /// Saves network interchange file to a stream.
        /// </summary>
        /// <param name="stream">Output Stream</param>
        internal void Save(Stream stream)
        {
            // The whole document is built in memory first. If serialization throws, nothing
            // reaches the target stream, because the copy comes after it.
            MemoryStream mStream = new MemoryStream();
            using (
                XmlWriter writer = XmlWriter.Create(mStream,
                    new XmlWriterSettings
                    {
                        Indent = true,
                        IndentChars = ("   ")
                    }))     
            {
                writer.WriteStartDocument();
                SerializeToXml(writer);
                writer.WriteEndDocument();
                // Flushing pushes the writer's buffered output into mStream before rewinding, so
                // the copy gets the whole document. The rewind to 0 is needed because the copy
                // reads from the current position.
                writer.Flush();
                mStream.Position = 0;
                EcXmlUtility.CopyStream(mStream, stream);
            }
        }

        #region Xml Save/Load
        internal void SerializeToXml(XmlWriter writer)
        {
            //Check parameters
            if (InternalError.AssertArgument(writer != null, null)) return;

            // Load selects this root element by the name "Emi". The Version attribute is fixed at
            // 1.0 and is not read back.
            writer.WriteStartElement("Emi");
            writer.WriteAttributeString("Version", "1.0");

            writer.WriteElementString("Name", Name);
            writer.WriteElementString("Description", Description);
            // ReadOnly is written as "True" or "False" and read back through ParseBoolean.
            writer.WriteElementString("ReadOnly", ReadOnly.ToString());
            if (ImageData16X14 != null)
            {
                writer.WriteElementString("ImageData16X14", EcXmlUtility.ToHexBinary(ImageData16X14));
            }
            writer.WriteElementString("LanguageId", LanguageId.ToString());
            writer.WriteElementString("SortId", SortId.ToString());
            // Written even when empty, so the document keeps the same element structure whether or
            // not a hash is set.
            writer.WriteElementString("Hash", Hash);
            // Each group writes its own PropertyGroup element, named by its dictionary key.
            foreach (var propertyGroup in Groups)
            {
                propertyGroup.Value.SerializeToXml(writer, propertyGroup.Key);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Overlays an Emi element onto this object. Each header field changes only when its
        /// element exists, so a file without SortId keeps the current SortId.
        /// </summary>
        internal void DeserializeFromXml(XPathNavigator emiNode)
        {
            //Check parameters
            if (InternalError.AssertArgument(emiNode != null, "emiNode is null")) return;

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
                ImageData16X14 = EcXmlUtility.EncodeImage(node.Value);
            }
            node = emiNode.SelectSingleNode("LanguageId");
            if (node != null)
            {
                // A result of int.MaxValue from ParseInt is treated as a failed parse, and the
                // previous LanguageId stays. SortId below is handled the same way.
                var langId = EcXmlUtility.ParseInt(node.Value, null, null);
                if (langId != int.MaxValue)
                {
                    LanguageId = langId;
                }
            }
            node = emiNode.SelectSingleNode("SortId");
            if (node != null)
            {
                var sortId = EcXmlUtility.ParseInt(node.Value, null, null);
                if (sortId != int.MaxValue)
                {
                    SortId = sortId;
                }
            }
            node = emiNode.SelectSingleNode("Hash");
            if (node != null)
            {
                Hash = node.Value;
            }
            //Get all property groups
            XPathNodeIterator propertyGroupIterator = emiNode.Select("PropertyGroup");
            // Groups are matched by their Name attribute. Nameless groups and names that are not
            // existing keys are skipped, so a file cannot add groups, and groups absent from the
            // file keep their current properties.
            while (propertyGroupIterator.MoveNext())
            {
                string propertyGroupName = propertyGroupIterator.Current.GetAttribute("Name", "");
                if (!String.IsNullOrEmpty(propertyGroupName) && Groups.ContainsKey(propertyGroupName))
                {
                    //Deserialize property group
                    Groups[propertyGroupName].DeserializeFromXml(propertyGroupIterator.Current);
                }
            }
        }
        #endregion


        #region Load
        /// <summary>
        /// Loads the EMI with the given name from the project.
        /// </summary>
        public void Load(string emiName)
        {
            try
            {
                // The stream is fetched from the IO manager and handed back to it around Load. Any
                // exception is logged and swallowed, and the object keeps whatever values were
                // applied before the failure.
                Stream eniStream = EcAppInstance.GlobalIoManager.GetReadEmiStream(emiName);
                Load(eniStream);
                EcAppInstance.GlobalIoManager.ReleaseStream(eniStream);                
            }
            catch (Exception e)
            {
                LogManager.GlobalLogger.LogException(
                    "EcEmiManager.Load('" + emiName + "')", e);
                return;
            }

        }

        /// <summary>
        /// The root must be an Emi element. If it is absent, SelectSingleNode gives null,
        /// DeserializeFromXml asserts and returns, and all current values stay. Malformed XML makes
        /// XPathDocument throw to the caller.
        /// </summary>
        public void Load(Stream stream)
        {
            //Check parameters
            if (InternalError.AssertArgument(stream != null, "EcEmi.Load(): stream is null!")) return;
            //Create XPathDocument from stream
            XPathDocument emiDoc = new XPathDocument(stream);
            //Deserialize from Xml
            this.DeserializeFromXml(emiDoc.CreateNavigator().SelectSingleNode("Emi"));
        }
        #endregion
        #endregion

        /// <summary>
        /// Copies one EMI into another.
        /// </summary>
        /// <returns>New EMI object.</returns>
        public EcEmi Clone()
        {
            // Copies through an XML round trip: a fresh default object loads the saved bytes, so
            // only serialized data carries over. FileName is not copied, and properties flagged
            // Default get the new object's default Value, because their Value is not written.
            EcEmi newEmi = new EcEmi();

            using (MemoryStream memStream = new MemoryStream())
            {
                // Save runs outside the try, so its exceptions reach the caller; only a failed
                // load gives null.
                Save(memStream);
                try
                {
                    memStream.Position = 0;
                    newEmi.Load(memStream);
                    // The copy never carries the source's hash.
                    newEmi.Hash = "";
                    return newEmi;
                }
                catch (Exception e)
                {
                    LogManager.GlobalLogger.LogException("EcEmiManager.Clone()", e);
                    return null;
                }
            }
        }
    }

}
